using System.Xml.Serialization;
using System.Drawing;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// A serializable Font object that stores only the basics
    /// </summary>
    public class SerializableFont
    {
        /// <summary>
        /// Only the family name, size and style are kept. Unit, character set and other Font
        /// settings are not stored.
        /// </summary>
        string __FontName;
        float __FontSize;
        FontStyle __FontStyle;

        [XmlElement("fontName")]
        public string FontName
        {
            get { return __FontName; }
            set { __FontName = value; }
        }

        [XmlElement("fontSize")]
        public float FontSize
        {
            get { return __FontSize; }
            set { __FontSize = value; }
        }

        [XmlElement("fontStyle")]
        public FontStyle FontStyle
        {
            get { return __FontStyle; }
            set { __FontStyle = value; }
        }

        /// <summary>
        /// Construct a SerializableFont from a standard Font object
        /// </summary>
        /// <param name="font">A standard Font object</param>
        /// <returns>SerializableFont object</returns>
        public static SerializableFont FromFont(Font font)
        {
            // A null font maps to null so callers can serialize an unset font without checking
            // first.
            if (font == null) return null;
            SerializableFont f = new SerializableFont();
            f.FontName = font.Name;
            f.FontSize = font.Size;
            f.FontStyle = font.Style;

            return f;
        }

        /// <summary>
        /// Create a Font object from this SerializableFont
        /// </summary>
        /// <returns>Font object cast from this SerializableFont</returns>
        public Font ToFont()
        {
            return ToFont(this);
        }

        /// <summary>
        /// Convert a SerializableFont into a Font object
        /// </summary>
        /// <param name="xmlSerializableFont">SerializableFont to convert into a Font object</param>
        /// <returns>A new Font object copied from the SerializableFont object</returns>
        public static Font ToFont(SerializableFont xmlSerializableFont)
        {
            if (xmlSerializableFont == null) return null;
            // The Font constructor treats size in points here. A size of zero or less, or a null
            // name, makes the constructor throw instead of yielding null.
            return new Font(xmlSerializableFont.FontName, xmlSerializableFont.FontSize, xmlSerializableFont.FontStyle);
        }
    }
}
