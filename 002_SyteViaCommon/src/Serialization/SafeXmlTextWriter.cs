using System.IO;
using System.Text;
using System.Xml;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// Extends XmlTextWriter features to support resolving potentially invalid characters when used to decode strings.
    /// Ultimately this is used to ensure the XmlReader can actually read the resultant XML content.
    /// </summary>
    public class SafeXmlTextWriter : XmlTextWriter
    {
        #region Public Constructors

        /// <summary>
        /// Constructs a new instance with the properties passed.
        /// </summary>
        /// <param name="writer">The destination for this serializer.</param>
        public SafeXmlTextWriter(TextWriter writer)
            : base(writer)
        {
        }

        /// <summary>
        /// Constructs a new instance with the properties passed.
        /// </summary>
        /// <param name="stream">The stream to which to write.</param>
        /// <param name="encoding">The encoding to use.</param>
        public SafeXmlTextWriter(Stream stream, Encoding encoding)
            : base(stream, encoding)
        {
        }

        /// <summary>
        /// Constructs a new instance with the properties passed.
        /// </summary>
        /// <param name="file">The file to write to.</param>
        /// <param name="encoding">The encoding to use.</param>
        public SafeXmlTextWriter(string file, Encoding encoding)
            : base(file, encoding)
        {
        }
        #endregion


        #region Protected Properties

        /// <summary>
        /// Gets an encoding object which can be used to take a UTF-16 (WCF's default) string and rencode it <br />
        /// into a given 8-bit Unicode encoding, all without any unwanted character fallbacks. <br />
        /// </summary>
        protected Encoding UtfEncoder
        {
            get
            {
                // The encoder is built lazily on first use and cached. The null check is repeated
                // under the lock so that only one instance is ever stored.
                if (this.encoding == null)
                {
                    Encoding e;
                    lock (this.Lock)
                    {
                        if (this.encoding == null)
                        {
                            // When Settings or its Encoding is unavailable, UTF-16 is used.
                            if (this.Settings != null && this.Settings.Encoding != null)
                            {
                                e = this.Settings.Encoding;
                            }
                            else
                            {
                                e = SafeXmlTextWriter.defaultEncoding;
                            }

                            // We're using EncoderReplacementFallback & DecoderReplacementFallback because the <br />
                            // default mechanism for this is to throw an exception, which we certainly dont want <br />
                            // at this point in the serialization process. <br />
                            this.encoding = Encoding.GetEncoding(
                                e.CodePage,
                                new EncoderReplacementFallback(""),
                                new DecoderReplacementFallback(""));
                        }
                    }
                }

                return this.encoding;
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Override this method to fix invalid characters in a given string.
        /// </summary>
        /// <param name="text">The text string to write.</param>
        public override void WriteString(string text)
        {
            // Characters the chosen code page cannot encode are removed instead of replaced or
            // thrown on. For example, with a single-byte code page that lacks "é", "café" is
            // written as "caf". With UTF-16, only malformed input such as an unpaired surrogate is
            // dropped.
            byte[] utfBytes = this.UtfEncoder.GetBytes(text ?? string.Empty);
            // The text is decoded with the same encoding, so the string passed on contains only
            // characters that survived encoding. A null text is taken as empty, which the base
            // writer also writes nothing for.
            string stringClean = this.UtfEncoder.GetString(utfBytes);
            base.WriteString(stringClean);
        }

        #endregion

        #region Private Fields

        private object Lock = new object();
        /// <summary>
        /// UTF-16 matches the in-memory form of .NET strings, so with this default well-formed text
        /// passes through unchanged.
        /// </summary>
        private static readonly Encoding defaultEncoding = Encoding.Unicode;
        private Encoding encoding;

        #endregion
    }
}
