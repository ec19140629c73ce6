using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using SyteVia.Common.Properties;

namespace SyteVia.Common
{
    /// <summary>
    /// Stateless helpers; every member is static and keeps no state besides the compiled hex
    /// pattern.
    /// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// The pattern is built once per process and reused for every character checked by
        /// ExtractHexDigits.
        /// </summary>
        static StringUtility()
        {
            // Compile the regular expression
            hexRegex = new Regex(@"[abcdefABCDEF\d]+", RegexOptions.Compiled);
        }

        /// <summary>
        /// Converts a byte array containing UTF-8 characters to a string
        /// </summary>
        /// <param name="buffer">Array of bytes</param>
        /// <param name="length">Length of the array</param>
        /// <returns>String</returns>
        public static string ByteArrayToString(byte[] buffer, int length)
        {
            // Zero length means no data; returning early avoids passing a negative count to
            // GetString.
            if (length == 0)
                return string.Empty;

            // The byte at length - 1 is always dropped, so callers pass a length that counts one
            // trailing terminator; length 0 is handled above because GetString would reject a
            // count of -1.
            return Encoding.UTF8.GetString(buffer, 0, length - 1);
        }

        /// <summary>
        /// Converts a byte array to an array of string comprising 
        /// all items encrypted in the byte array
        /// </summary>
        /// <param name="buffer">The byte array</param>
        /// <param name="length">The length of the byte array</param>
        /// <returns></returns>
        public static string[] ByteArrayToStringArray(byte[] buffer, int length)
        {
            return ByteArrayToStringArray(buffer, length, new char[] { '\0' });
        }

        /// <summary>
        /// Converts a byte array to an array of string comprising 
        /// all items encrypted in the byte array
        /// </summary>
        /// <param name="buffer">The byte array</param>
        /// <param name="length">The length of the byte array</param>
        /// <returns></returns>
        public static string[] ByteArrayToStringArray(byte[] buffer, int length, char[] separator)
        {
            // Two characters are stripped from the buffer: the final byte by ByteArrayToString and
            // the last separator below, so a buffer "a\0b\0\0" with length 5 yields { "a", "b" }.
            string data = ByteArrayToString(buffer, length);

            // Check it has at least a data element or not, if not 
            // it means it doesn't have any device drivers yet
            if (string.IsNullOrEmpty(data))
                return null;

            // Remove the last separator
            data = data.Substring(0, data.Length - 1);

            // Check if there are no string or not
            if (string.IsNullOrEmpty(data))
                return null;

            // Split the data and return in an array
            return data.Split(separator);
        }

        /// <summary>
        /// Converts a string containing UTF-8 characters to a byte array
        /// </summary>
        /// <param name="value">String to convert</param>
        /// <returns>Array of bytes</returns>
        public static byte[] StringToByteArray(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        /// <summary>
        /// Ellipses the input value
        /// </summary>
        /// <param name="input">String input</param>
        /// <param name="length">Length of the result</param>
        /// <returns></returns>
        public static string Ellipses(string input, int length)
        {
            string tokens = string.Empty;
            if (!string.IsNullOrEmpty(input))
            {
                // If the input length is greater than the required length
                if (input.Length > length)
                {
                    // Trailing spaces alone can push past the limit, so they are dropped before
                    // deciding to cut.
                    input = input.TrimEnd();
                    if (input.Length > length)
                    {
                        // The result keeps the final two characters after the dots, and they count
                        // toward the length, so "Is it ready now?" with length 10 becomes "Is
                        // it...w?".
                        if (input.EndsWith("?") || input.EndsWith("!"))
                        {
                            tokens = input.Substring(input.Length - 2);
                            length -= tokens.Length;
                        }
                        // The dots count toward the requested length, so length must be at least 3
                        // (5 with a ? or !) or Substring gets a negative length.
                        length -= "...".Length;
                        return input.Substring(0, length) + "..." + tokens;
                    }
                }

                // The input length is still valid
                return input;
            }
            return string.Empty;
        }

        // Compiled regular expression checking for hex values
        private static Regex hexRegex;

        /// <summary>
        /// Extract all hex digits from the specified string
        /// </summary>
        /// <param name="input">The input string</param>
        /// <returns></returns>
        public static string ExtractHexDigits(string input)
        {
            // Remove any characters that are not digits (like #)
            var result = string.Empty;
            // A null input throws here; an empty one returns an empty string.
            foreach (char c in input)
            {
                // Each character is tested alone, so any character that is a hex letter or a digit
                // by the pattern is kept and everything else dropped.
                if (hexRegex.IsMatch(c.ToString()))
                    result += c.ToString();
            }

            return result;
        }

        /// <summary>
        /// Converts a string containing hex-valued color to named color
        /// </summary>
        /// <param name="hexColor">String containing hex-valued color</param>
        /// <returns></returns>
        public static Color HexToColor(string hexColor)
        {
            // Remove any characters that are not digits (like #)
            string hexDigits = ExtractHexDigits(hexColor);

            // Check for match
            if (hexDigits.Length == 6)
            {
                // Get color components
                string red = hexDigits.Substring(0, 2);
                string green = hexDigits.Substring(2, 2);
                string blue = hexDigits.Substring(4, 2);

                // Parse color components into integers (base 16)
                Color color = Color.Empty;
                try
                {
                    // Every two-digit hex pair lies in 0 to 255, so FromArgb accepts it; the catch
                    // covers input the pattern let through that NumberStyles.HexNumber rejects.
                    int r = int.Parse(red, System.Globalization.NumberStyles.HexNumber);
                    int g = int.Parse(green, System.Globalization.NumberStyles.HexNumber);
                    int b = int.Parse(blue, System.Globalization.NumberStyles.HexNumber);
                    color = Color.FromArgb(r, g, b);
                }
                catch
                {
                    return Color.Empty;
                }

                return color;
            }

            return Color.Empty;
        }

        /// <summary>
        /// Converts a color object to a hex-valued color
        /// </summary>
        /// <param name="color">Color to convert</param>
        public static string ColorToHex(Color color)
        {
            // Convert each RGB decimal value to base 16 hex values
            string hexRed = color.R.ToString("X2");
            string hexGreen = color.G.ToString("X2");
            string hexBlue = color.B.ToString("X2");
            // Alpha is not written, so the result is always six upper-case digits, for example red
            // 255, green 128, blue 0 gives "FF8000".
            return hexRed + hexGreen + hexBlue;
        }

        /// <summary>
        /// Converts the bool value to Yes/No
        /// </summary>
        /// <param name="value">Bool value</param>
        /// <returns></returns>
        public static string ToYesNo(bool value)
        {
            if (value)
                return "Yes";

            return "No";
        }

        /// <summary>
        /// Converts the DateTime value to a formatted date string
        /// </summary>
        /// <param name="value">DateTime Value</param>
        /// <returns></returns>
        public static string ToDateString(DateTime value)
        {
            // The month name follows the current culture, for example "Mar 5, 2012" under an
            // English culture.
            return value.ToString("MMM d, yyyy");
        }

        /// <summary>
        /// Converts the DateTime value to a formatted date string
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns></returns>
        public static string ToDateString(DateTime? value)
        {
            return ToDateString(value, string.Empty);
        }

        /// <summary>
        /// Converts the DateTime value to a formatted date string
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="defaultValue">Default Value</param>
        /// <returns></returns>
        public static string ToDateString(DateTime? value, string defaultValue)
        {
            if (value.HasValue)
            {
                DateTime theValue = value.Value;
                return theValue.ToString("MMM d, yyyy");
            }

            return defaultValue;
        }

        /// <summary>
        /// Converts the DateTime value to a formatted date time string
        /// </summary>
        /// <param name="value">DateTime Value</param>
        /// <returns></returns>
        public static string ToDateTimeString(DateTime value)
        {
            // hh is the 12-hour clock with no AM/PM marker, so 09:00 and 21:00 format the same.
            return value.ToString("MMM d, yyyy hh:mm:ss");
        }

        /// <summary>
        /// Converts the DateTime value to a formatted date string
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns></returns>
        public static string ToDateTimeString(DateTime? value)
        {
            return ToDateTimeString(value, string.Empty);
        }

        /// <summary>
        /// Converts the DateTime value to a formatted date string
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="defaultValue">Default Value</param>
        /// <returns></returns>
        public static string ToDateTimeString(DateTime? value, string defaultValue)
        {
            if (value.HasValue)
            {
                DateTime theValue = value.Value;
                return theValue.ToString("MMM d, yyyy hh:mm:ss");
            }
            return defaultValue;
        }

        /// <summary>
        /// Converts the TimeSpan value to a formatted string
        /// </summary>
        /// <param name="value">TimeSpan Value</param>
        /// <returns></returns>
        public static string ToTimeSpanString(TimeSpan value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Converts a string containing hex-values to bytes
        /// </summary>
        /// <param name="hexString">The string containing hex values</param>
        /// <returns></returns>
        public static byte[] HexToByte(string hexString)
        {
            // An odd-length string drops its last character; a non-hex pair makes Convert.ToByte
            // throw a FormatException.
            byte[] returnBytes = new byte[hexString.Length / 2];

            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);

            return returnBytes;
        }

        /// <summary>
        /// Converts any escaped characters in the string
        /// </summary>
        /// <param name="value">The string to unescape</param>
        /// <returns></returns>
        public static string Unescape(string value)
        {
            return Regex.Unescape(value);
        }

        /// <summary>
        /// Returns null if a string is empty. For SQL type activities.
        /// </summary>
        /// <param name="value">The string</param>
        /// <returns>the string or null if it's empty</returns>
        public static string EmptyStringToNull(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            return value;
        }

        /// <summary>
        /// Getsthe full text search predicate.
        /// </summary>
        /// <param name="value">The value to check against.</param>
        /// <returns></returns>
        public static string GetFullTextSearchPredicate(string value)
        {
            var predicate = new System.Collections.Generic.List<string>();

            // First split it by spaces 
            string[] pieces = value.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            string piece, endBrackets, startBrackets;
            int startBracketCount, endBracketCount;
            for (int i = 0; i < pieces.Length; i++)
            {
                piece = pieces[i].Trim();

                /* Remove wild card characters and quotes from the beginning of the piece */
                while (piece.StartsWith("*") || piece.StartsWith("%") || piece.StartsWith("\""))
                    piece = piece.Substring(1);

                /* Remove wild card characters and quotes from the end of the piece */
                while (piece.EndsWith("*") || piece.EndsWith("%") || piece.EndsWith("\""))
                    piece = piece.Substring(0, piece.Length - 1);

                if (piece.StartsWith("("))
                {
                    /* Count how many start brackets are at the beginning of the piece */
                    startBracketCount = 1;
                    // The bound stops the count from running past the string when the piece is
                    // nothing but brackets.
                    while (startBracketCount < piece.Length && piece.Substring(startBracketCount).StartsWith("("))
                        startBracketCount++;

                    piece = piece.Substring(startBracketCount);
                    startBrackets = new string('(', startBracketCount);

                    if (piece.Trim() == string.Empty)
                    {
                        predicate.Add(startBrackets);
                        continue;
                    }

                    // Closing brackets of the same piece go after the quotes, so "(usb)" becomes
                    // (\"usb*\").
                    endBrackets = string.Empty;
                    while (piece.EndsWith(")"))
                    {
                        piece = piece.Substring(0, piece.Length - 1);
                        endBrackets += ")";
                    }

                    // An opening-bracket term takes only a trailing wildcard, so "(driver" becomes
                    // (\"driver*\", and it still gets the AND check at the end of the loop.
                    predicate.Add(string.Format("{0}\"{1}*\"{2}", startBrackets, piece.Trim(), endBrackets));
                }
                else if (piece.EndsWith(")"))
                {
                    /* Count how many end brackets are at the end of the piece */
                    endBracketCount = 1;
                    // Counts ) characters from the end until one is not a bracket, so "usb))"
                    // yields two end brackets.
                    while (endBracketCount < piece.Length && piece.Substring(0, piece.Length - endBracketCount).EndsWith(")"))
                        endBracketCount++;

                    piece = piece.Substring(0, piece.Length - endBracketCount);
                    endBrackets = new string(')', endBracketCount);

                    if (piece.Trim() == string.Empty)
                        predicate.Add(endBrackets);
                    else
                        predicate.Add(string.Format("\"{0}*\"{1}", piece.Trim(), endBrackets));
                }
                else if (IsExpression(piece))
                {
                    /* Expressions are only added when something follows them */
                    if (i < (pieces.Length - 1))
                        predicate.Add(piece);
                    continue;
                }
                else
                {
                    // Plain terms get wildcards on both sides, so "usb audio" becomes \"*usb*\"
                    // AND \"*audio*\".
                    predicate.Add(string.Format("\"*{0}*\"", piece.Trim()));
                }

                /* Only add AND when the next thing we parse is not already an Expression */
                if (i < (pieces.Length - 1) && !(IsExpression(pieces[i + 1])))
                {
                    /* Add the Logic condition - AND */
                    predicate.Add("AND");
                }
            }


            // Final processing
            return string.Join(" ", predicate.ToArray());
        }

        /// <summary>
        /// Getses if a string is an expression.
        /// </summary>
        /// <returns></returns>
        private static bool IsExpression(string input)
        {
            // Matching is case-insensitive, so "and" and "Not" count as operators too.
            switch (input.ToUpper())
            {
                case "AND":
                case "OR":
                case "(":
                case ")":
                case "NOT":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes all duplicate words from a string
        /// </summary>
        /// <param name="value">The string to evaluate</param>
        /// <returns></returns>
        public static string RemoveDuplicateWords(string value)
        {
            // Only immediate repeats are removed, compared without case: "the The the cat" becomes
            // "the cat".
            string[] pieces = value.Trim().Split(new char[] { ' ' });
            StringBuilder sb = new StringBuilder(pieces.Length);

            for (int i = 0; i < pieces.Length; i++)
            {
                // Add the word
                sb.Append(string.Format("{0} ", pieces[i]));

                // Check to make sure we're not at the end
                if (i != pieces.Length - 1)
                {
                    // Skip the next words while they are the same as the current word
                    while (i != pieces.Length - 1 && string.Compare(pieces[i], pieces[i + 1], true) == 0)
                        i++;
                }
            }

            // Return
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Pretty prints XM; data
        /// </summary>
        /// <param name="xml">The XML</param>
        /// <returns></returns>
        public static string PrettyPrintXml(string xml)
        {
            string formattedXml = string.Empty;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // The writer produces UTF-16, and the reader detects that from the byte-order mark
                // the writer emits.
                using (System.Xml.XmlTextWriter tw = new System.Xml.XmlTextWriter(ms, System.Text.Encoding.Unicode))
                {
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    // A null resolver keeps LoadXml from fetching external entities or DTDs.
                    xDoc.XmlResolver = null;
                    try
                    {
                        // Load the file into the XmlDocument
                        xDoc.LoadXml(xml);

                        // Turn formatting on
                        tw.Formatting = System.Xml.Formatting.Indented;

                        // Write the contents of the XmlDocument to the XmlTextWriter
                        xDoc.WriteContentTo(tw);

                        // Flush and write to the memory stream
                        tw.Flush();
                        ms.Flush();
                        // The stream must be rewound after writing or the reader would start at
                        // the end and return nothing.
                        ms.Position = 0;

                        // Read the memory stream 
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(ms))
                        {
                            formattedXml = sr.ReadToEnd();
                        }
                    }
                    catch (System.Xml.XmlException)
                    { }
                }
            }

            return formattedXml;
        }


        /// <summary>
        /// Removes any invalid xml characters from a string.
        /// </summary>
        /// <param name="value">String</param>
        /// <returns></returns>
        public static string RemoveInvalidXmlCharacters(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            StringBuilder sb = new StringBuilder(value.Length);

            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];

                // Keeps only the characters allowed by XML 1.0: tab, line feed, carriage return
                // and the ranges listed; surrogate halves fall outside them, so characters above
                // U+FFFF are removed.
                if (!((ch == 0x9) || (ch == 0xA) || (ch == 0xD)
                    || ((ch >= 0x20) && (ch <= 0xD7FF))
                    || ((ch >= 0xE000) && (ch <= 0xFFFD))))
                    continue;


                sb.Append(ch);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets a friendly bytes string for the given bytes
        /// </summary>
        /// <param name="totalBytes">Total bytes to convert</param>
        /// <returns></returns>
        public static string GetFriendlyByteString(double totalBytes)
        {
            const double gigabyte = 1073741824; // 1024^3
            const double megabyte = 1048576; // 1024^2
            const double kilobyte = 1024;

            if (totalBytes >= gigabyte)
                return String.Format("{0} {1}", Math.Round((totalBytes / gigabyte), 2).ToString("#.00"), Resources.GB);
            else if (totalBytes >= megabyte)
                return String.Format("{0} {1}", Math.Round((totalBytes / megabyte), 2).ToString(), Resources.MB);
            else if (totalBytes >= kilobyte)
                return String.Format("{0} {1}", Math.Round((totalBytes / kilobyte), 2).ToString(), Resources.KB);
            else
                return String.Format("{0} {1}", totalBytes, Resources.Bytes);
        }

        /// <summary>
        /// Gets a friendly processor speed for the given hz
        /// </summary>
        /// <param name="hz">Hz for which we need the friendly string</param>
        /// <returns></returns>
        public static string GetFriendlyProcessorSpeedString(double hz)
        {
            const double gigahertz = 1000000000; //1000^3
            const double megahertz = 1000000; //1000^2
            const double kilohertz = 1000;

            if (hz >= gigahertz)
                return String.Format("{0} {1}", Math.Round((hz / gigahertz), 2).ToString("#.00"), Resources.GHz);
            else if (hz >= megahertz)
                return String.Format("{0} {1}", Math.Round((hz / megahertz), 2).ToString("#.00"), Resources.MHz);
            else
                return String.Format("{0} {1}", Math.Round((hz / kilohertz), 2).ToString("#.00"), Resources.KHz);
        }

        /// <summary>
        /// Converts a byte array to an array of string comprising 
        /// all items encrypted in the byte array
        /// </summary>
        /// <param name="buffer">The byte array</param>
        /// <param name="length">The length of the byte array</param>
        /// <returns></returns>
        public static string[] ConvertByteArrayToStringArray(byte[] buffer, int length)
        {
            // Same layout as ByteArrayToStringArray; ByteArrayToString gives an empty string for
            // length 0, so no data returns null below.
            string data = ByteArrayToString(buffer, length);

            // Check it has at least a data element or not, if not 
            // it means it doesn't have any device drivers yet
            if (string.IsNullOrEmpty(data))
                return null;

            // Remove the last separator
            data = data.Substring(0, data.Length - 1);

            // Check if there are no string or not
            if (string.IsNullOrEmpty(data))
                return null;

            // Split the data and return in an array
            return data.Split(new char[] { '\0' });
        }

        /// <summary>
        /// Converts a byte array to a string
        /// </summary>
        /// <param name="buffer">The byte array</param>
        /// <param name="length">The length of the byte array</param>
        /// <returns>String value</returns>
        public static string ConvertByteArrayToString(byte[] buffer, int length)
        {
            if (length == 0)
                return string.Empty;

            // The last counted byte is treated as a terminator and left out of the text.
            return Encoding.UTF8.GetString(buffer, 0, length - 1);
        }

        /// <summary>
        /// Gets the Domain name from the url
        /// </summary>
        /// <returns>The domain name</returns>
        public static string GetDomainFromUrl(string url)
        {
            Uri uri = new Uri(url);
            return GetDomainFromUrl(uri);
        }

        /// <summary>
        /// Gets the Domain name from the URI Object
        /// </summary>
        /// <param name="url">The URI Object</param>
        /// <returns></returns>
        public static string GetDomainFromUrl(Uri url)
        {
            System.Net.IPAddress address;
            // IP hosts would split into numeric pieces, so they are returned whole.
            if (System.Net.IPAddress.TryParse(url.Host, out address))
                return url.Host;

            // First we need to check if there are any sub-domains
            var pieces = url.Host.Split(new char[] { '.' });

            // If there are 2 items or less, it means it has no sub-domains
            if (pieces.Length <= 2)
                return url.Host;

            // Finally we will return the domain
            return String.Format("{0}.{1}", pieces[pieces.Length - 2], pieces[pieces.Length - 1]);
        }

        /// <summary>
        /// Parses the query string into a NameValueCollection object
        /// </summary>
        /// <param name="queryString">The string containing the querystring</param>
        /// <returns></returns>
        public static System.Collections.Specialized.NameValueCollection ParseQueryString(string queryString)
        {
            return System.Web.HttpUtility.ParseQueryString(queryString);
        }

        /// <summary>
        /// Capatilizes the first letter of a string with remaining letters as lowercase
        /// </summary>
        /// <param name="input">The input</param>
        /// <returns>Capatilized string</returns>
        public static string CapitalizeFirstLetter(string input)
        {
            // A null input throws here.
            if (input.Length == 0)
                return string.Empty;

            if (input.Length == 1)
                return input.ToUpper();
            else
                return input.Substring(0, 1).ToUpper() + input.Substring(1).ToLower();
        }

        /// <summary>
        /// Capitalizes the first letter in a sentencd to the sentence case
        /// </summary>
        public static string CapitalizeFirstLetterSentence(string sentence)
        {
            if (string.IsNullOrEmpty(sentence))
                return sentence;

            string[] words = sentence.Split(new char[] { ' ' });
            string normalizedSentence = "";

            for (int i = 0; i < words.Length; i++)
            {
                var word = words[i];
                string tempWord = word.ToLower();

                switch (tempWord)
                {
                    case "and":
                    case "or":
                        break;
                    default:
                        tempWord = CapitalizeFirstLetter(tempWord);
                        break;
                }
                // Words are joined by one space, and "and" and "or" stay lower case.
                normalizedSentence = (i == 0) ? tempWord : normalizedSentence + " " + tempWord;
            }
            return normalizedSentence;
        }

        /// <summary>
        /// Converts all strings in the array to lower case
        /// </summary>
        /// <param name="stringArray">List of strings to change</param>
        /// <returns>String[]</returns>
        public static string[] LowerCaseStringArray(string[] stringArray)
        {
            return Array.ConvertAll<string, string>(stringArray, ToLowerCase);
        }

        /// <summary>
        /// Converts all strings in the array to upper case
        /// </summary>
        /// <param name="stringArray">The array of strings</param>
        /// <returns>The array of converted items</returns>
        public static string[] UpperCaseStringArray(string[] stringArray)
        {
            return Array.ConvertAll<string, string>(stringArray, ToUpperCase);
        }

        /// <summary>
        /// Getses if a string is a numeric string.
        /// </summary>
        /// <param name="test">The test.</param>
        /// <returns></returns>
        public static bool IsNumericString(string test)
        {
            if (!string.IsNullOrEmpty(test))
            {
                try
                {
                    double numericValue;
                    // TryParse does not throw on bad text; it uses the current culture for
                    // separators.
                    if (double.TryParse(test, out numericValue))
                        return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        #region Private Methods
        private static string ToLowerCase(string value) { return value.ToLower(); }
        private static string ToUpperCase(string value) { return value.ToUpper(); }
        #endregion
    }
}
