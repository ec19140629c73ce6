using System;

namespace SyteVia.Common
{
    /// <summary>
    /// Provides handlers to resolve the values of NULL and DBNULL to empty string.
    /// </summary>
    /// <remarks>
    /// Gracefully handles strings.  If the requested conversion fails, falls back on default values.
    /// Provides NullableString() methods to return NULL in the event that the supplied
    /// value is empty string.
    /// </remarks>
    internal class SafeValue
    {
        /// <summary>
        /// Fallback for String(value) when the value is null, DBNull, empty or fails to convert.
        /// </summary>
        public static readonly string DefaultString = string.Empty;

        #region Nested reused logic

        #region IsNull
        /// <summary>
        /// Determine of the fed in value is DBNull or null.
        /// </summary>
        /// <param name="value">Value to test for null conditions.</param>
        public static bool IsNull(object value)
        {
            // Routed through the local ReferenceEquals so that null and DBNull are tested the same
            // way.
            if (ReferenceEquals(value, null)) return true;
            if (ReferenceEquals(value, System.DBNull.Value)) return true;

            //___object has a value
            return false;
        }
        #endregion

        #region ReferenceEquals
        /// <summary>
        /// DRY: Determines whether the specified value objects reference the same object instance.
        /// </summary>
        /// <param name="value1">first object to compare.</param>
        /// <param name="value2">second object to compare.</param>
        /// <remarks>
        /// INTERNAL USE ONLY: TO MAINTAIN CONSISTENCY BETWEEN NULL AND DBNULL PROCESSING.
        /// </remarks>
        public static bool ReferenceEquals(Object value1, Object value2)
        {
            return Object.ReferenceEquals(value1, value2);
        }
        #endregion

        #region String
        /// <summary>
        /// Cast the fed in value to string.
        /// </summary>
        /// <param name="value">Value to cast to a string.</param>
        public static String String(Object value)
        {
            return SafeValue.String(value, DefaultString);
        }

        /// <summary>
        /// Cast the fed in value to string, with an explicitly defined default.
        /// </summary>
        /// <param name="value">Value to cast to a string.</param>
        /// <param name="defaultValue">Custom default for this value type.</param>
        /// <remarks>
        /// RESERVED USE: For strings it is an accepted rule to default to string.empty.  <para/>
        /// Empty strings are much safer than NULL in almost every comparison operation.<para/>
        /// No other types are ever to be defaulted in this methodology.              
        /// </remarks>
        public static String String(Object value, String defaultValue)
        {
            String stringValue = NullableString(value);
            // A null default still becomes string.Empty, so String never returns null.
            if (stringValue == null) return defaultValue ?? string.Empty;

            return stringValue;
        }
        #endregion

        #region NullableString
        /// <summary>
        /// Returns a string if feed an object or null if fed DBNull.
        /// </summary>
        /// <param name="value">Must be convertible to a string.</param>
        public static String NullableString(Object value)
        {
            // Passing null as the default makes null, DBNull, empty text and failed conversions
            // all come back as null.
            return SafeValue.NullableString(value, null);
        }

        /// <summary>
        /// Returns a string if feed an object or null if fed DBNull.
        /// </summary>
        /// <param name="value">Must be convertible to a string.</param>
        ///<param name="defaultValue">Custom default for this value type.</param> 
        public static String NullableString(Object value, String defaultValue)
        {
            // Null and DBNull return the default without calling Convert.ToString.
            if (IsNull(value)) return defaultValue;

            try
            {
                // Convert.ToString goes through IConvertible or ToString, so any object type is
                // accepted here.
                String val = Convert.ToString(value);
                // An empty result is treated like null, so callers never see string.Empty unless
                // they pass it as the default.
                if (string.IsNullOrEmpty(val)) val = defaultValue; //empty is null.
                
                return val;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
        #endregion
        #endregion
    }
}
