using System;
using System.IO;
using System.Text;
using System.Xml;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// Sub-class of System.Xml.XmlTextWriter that drops characters the encoding cannot represent.
    /// </summary>
    /// <remarks>
    /// The base class System.Xml.XmlTextWriter throws an ArgumentException upon
    /// encountering invalid characters such as unpaired surrogates. This class overrides
    /// the WriteString method and round-trips the text through an encoding with empty
    /// replacement fallbacks, so such characters are removed before writing.
    /// </remarks>
    public class SafeXmlTextWriter : XmlTextWriter
    {
        /// <summary>
        /// Used only when Settings or Settings.Encoding is null; UTF-16, so the writer still has a
        /// code page to clone.
        /// </summary>
        private static readonly Encoding DEFAULT_ENCODING = Encoding.Unicode;

        /// <summary>
        /// Built once on first use and reused for every WriteString call; later changes to Settings
        /// are not picked up.
        /// </summary>
        private Encoding _utfEncoder = null;
        private object _utfEncoderSyncLock = new object();

        public SafeXmlTextWriter(TextWriter writer) : base(writer)
        {
        }

        public SafeXmlTextWriter(Stream stream, Encoding encoding) : base(stream, encoding)
        {
        }

        public SafeXmlTextWriter(string file, Encoding encoding) : base(file, encoding)
        {
        }

        protected Encoding UtfEncoder
        {
            get
            {
                if (_utfEncoder == null)
                {
                    // Double-checked locking: the second null test stops two threads that both saw
                    // null from each building an encoder.
                    lock (_utfEncoderSyncLock)
                    {
                        if (_utfEncoder == null)
                        {
                            Encoding enc = DEFAULT_ENCODING;
                            if (Settings != null && Settings.Encoding != null)
                            {
                                enc = Settings.Encoding;
                            }
                            // Empty replacement fallbacks make unencodable characters and
                            // undecodable bytes vanish instead of throwing or becoming '?'.
                            _utfEncoder = Encoding.GetEncoding(enc.CodePage,
                                                               new EncoderReplacementFallback(""),
                                                               new DecoderReplacementFallback(""));
                        }
                    }
                }
                return _utfEncoder;
            }
        }

        public override void WriteString(string text)
        {
            // A null text is taken as empty, which the base writer also writes nothing for.
            byte[] buffer = UtfEncoder.GetBytes(text ?? string.Empty);
            // Decoding the bytes back yields the input minus anything the code page could not
            // hold, e.g. an unpaired surrogate is dropped.
            string convertedText = UtfEncoder.GetString(buffer);
            base.WriteString(convertedText);
        }
    }
}
