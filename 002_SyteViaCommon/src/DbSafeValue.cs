using System;

namespace SyteVia.Common
{
    /// <summary>
    /// DbSafeValue contains methods to convert a given value to the desired data type
    /// and ensure it does not throw an exception (like format exceptions)
    /// </summary>
    public static class DbSafeValue
    {
        /// <summary>
        /// Default integer value, if the primary value could not be resolved
        /// </summary>
        public const int DefaultInteger = -1;
        /// <summary>
        /// Default long value, if the primary value could not be resolved
        /// </summary>
        public const long DefaultLong = -1;
        /// <summary>
        /// Default boolean value, if the primary value could not be resolved
        /// </summary>
        public const bool DefaultBoolean = false;
        /// <summary>
        /// Default string value, if the primary value could not be resolved
        /// </summary>
        public static readonly string DefaultString = string.Empty;

        /// <summary>
        /// Default guid value, if the primary value could not be resolved
        /// </summary>
        public static readonly Guid DefaultGuid = System.Guid.Empty;

        /// <summary>
        /// Default datetime value, if the primary value could not be resolved
        /// </summary>
        public static readonly DateTime DefaultDateTime = System.DateTime.MinValue;

        #region String Methods

        /// <summary>
        /// Returns a valid string value.
        /// Value itself, if value is valid. 
        /// Default value defined, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string String(object value)
        {
            return String(value, DefaultString);
        }

        /// <summary>
        /// Returns a valid string value.
        /// Value itself, if value is valid. 
        /// defaultValue, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string String(object value, string defaultValue)
        {
            object result = NullableString(value);
            // Reference comparison is enough because the Nullable methods only ever return the
            // DBNull.Value singleton to signal "no value".
            if (result == DBNull.Value)
                return defaultValue;
            // The cast cannot fail, since NullableString returns either a non-empty string or
            // DBNull.
            return (string)result;
        }
        /// <summary>
        /// Returns a valid string value.
        /// Value itself, if value is valid. 
        /// DbNull.Value, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object NullableString(object value)
        {

            // Values that SafeValue.IsNull reports as null skip conversion entirely and return
            // DBNull.
            if (!SafeValue.IsNull(value))
            {
                try
                {
                    string stringValue = Convert.ToString(value);
                    // An empty string is treated like null, so String returns defaultValue for ""
                    // as well as for a missing value.
                    if (!string.IsNullOrEmpty(stringValue))
                        return stringValue;
                    else
                        return DBNull.Value;
                }
                catch (Exception)
                {
                    // Every conversion failure, including format, cast and overflow errors, is
                    // reported as DBNull rather than thrown.
                    return DBNull.Value;
                }
            }
            return DBNull.Value;
        }

        #endregion

        #region Guid Methods

        /// <summary>
        /// Returns a valid guid value.
        /// Value itself, if value is valid. 
        /// Default value defined, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Guid Guid(object value)
        {
            return Guid(value, DefaultGuid);
        }

        /// <summary>
        /// Returns a valid guid value.
        /// Value itself, if value is valid. 
        /// defaultValue, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static Guid Guid(object value, Guid defaultValue)
        {
            object result = NullableGuid(value);
            if (result == DBNull.Value)
                return defaultValue;
            else
                return (Guid)result;
        }

        /// <summary>
        /// Returns a valid guid value.
        /// Value itself, if value is valid. 
        /// DbNull.Value, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object NullableGuid(object value)
        {
            if (!SafeValue.IsNull(value))
            {
                try
                {
                    Guid guidValue;
                    // Guids and strings are handled first. Any other type goes through ToString,
                    // so a type whose ToString is not a guid text, such as a byte array, fails to
                    // parse and yields DBNull.
                    if (value is Guid)
                        guidValue = (Guid)value;
                    else if (value is string)
                        guidValue = new Guid((string)value);
                    else
                        guidValue = new Guid(value.ToString());

                    // Guid.Empty counts as missing. Guid(value, defaultValue) therefore returns
                    // defaultValue for an all-zero guid, the same as for null or unparsable input.
                    if (guidValue != System.Guid.Empty)
                        return guidValue;
                    else
                        return DBNull.Value;
                }
                catch (Exception)
                {
                    return DBNull.Value;
                }
            }
            return DBNull.Value;

        }

        #endregion

        #region Integer Methods
        /// <summary>
        /// Returns a valid integer value.
        /// Value itself, if value is valid. 
        /// Zero, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int Integer(object value)
        {
            // Falls back to 0, not to the DefaultInteger constant.
            return Integer(value, 0);
        }

        /// <summary>
        /// Returns a valid integer value.
        /// Value itself, if value is valid. 
        /// defaultValue, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int Integer(object value, int defaultValue)
        {
            object result = NullableInteger(value);
            if (result == DBNull.Value)
                return defaultValue;
            // NullableInteger returns either a boxed int or DBNull, so this unboxing matches the
            // boxed type.
            return (int)result;
        }

        /// <summary>
        /// Returns a valid integer value.
        /// Value itself, if value is valid. 
        /// DbNull.Value, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object NullableInteger(object value)
        {
            if (!SafeValue.IsNull(value))
            {
                try
                {
                    int intValue;
                    // Strings are parsed with Int32.Parse under the current culture, so "12.5" or
                    // "1,000" may throw and yield DBNull. Other types go through Convert.ToInt32,
                    // which rounds fractions to even (2.5 becomes 2, 3.5 becomes 4). Values beyond
                    // the int range throw OverflowException and also yield DBNull.
                    if (value is int)
                        intValue = (int)value;
                    else if (value is string)
                        intValue = Int32.Parse((string)value);
                    else
                        intValue = Convert.ToInt32(value);

                    return intValue;
                }
                catch (Exception)
                {
                    return DBNull.Value;
                }
            }
            return DBNull.Value;

        }



        #endregion

        #region Long Methods
        /// <summary>
        /// Returns a valid long value.
        /// Value itself, if value is valid. 
        /// Zero, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static long Long(object value)
        {
            // Falls back to 0, not to the DefaultLong constant.
            return Long(value, 0L);
        }

        /// <summary>
        /// Returns a valid long value.
        /// Value itself, if value is valid. 
        /// defaultValue, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static long Long(object value, long defaultValue)
        {
            object result = NullableLong(value);
            if (result == DBNull.Value)
                return defaultValue;
            // NullableLong always boxes a long, so unboxing as long is exact.
            return (long)result;
        }

        /// <summary>
        /// Returns a valid long value.
        /// Value itself, if value is valid. 
        /// DbNull.Value, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object NullableLong(object value)
        {
            if (!SafeValue.IsNull(value))
            {
                try
                {
                    long intValue;
                    // Only an exact long is unboxed directly. A boxed int, short or decimal goes
                    // through Convert.ToInt64, and a decimal is rounded to even there.
                    if (value is long)
                        intValue = (long)value;
                    else if (value is string)
                        intValue = Int64.Parse((string)value);
                    else
                        intValue = Convert.ToInt64(value);

                    return intValue;
                }
                catch (Exception)
                {
                    return DBNull.Value;
                }
            }
            return DBNull.Value;

        }

        #endregion

        #region Boolean Methods
        /// <summary>
        /// Returns a valid boolean value.
        /// Value itself, if value is valid. 
        /// False, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool Boolean(object value)
        {
            return Boolean(value, false);
        }

        /// <summary>
        /// Returns a valid boolean value.
        /// Value itself, if value is valid. 
        /// defaultValue, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static bool Boolean(object value, bool defaultValue)
        {
            object result = NullableBoolean(value);
            if (result == DBNull.Value)
                return defaultValue;
            return (bool)result;
        }

        /// <summary>
        /// Returns a valid boolean value.
        /// Value itself, if value is valid. 
        /// DbNull.Value, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object NullableBoolean(object value)
        {
            if (!SafeValue.IsNull(value))
            {
                try
                {
                    bool boolValue;
                    if (value is bool)
                        boolValue = (bool)value;
                    else if (value is string)
                        boolValue = bool.Parse((string)value);
                    else
                        boolValue = Convert.ToBoolean(value);

                    return boolValue;
                }
                catch (Exception)
                {
                    return DBNull.Value;
                }
            }

            return DBNull.Value;
        }


        #endregion

        #region DateTime Methods

        /// <summary>
        /// Returns a valid datetime value.
        /// Value itself, if value is valid. 
        /// DateTime.MinValue, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime DateTime(object value)
        {
            // DefaultDateTime is DateTime.MinValue, which lies outside the SQL range. Use
            // SqlDateTime when the result will be written to a SQL Server datetime column.
            return DateTime(value, DefaultDateTime);
        }

        /// <summary>
        /// Returns a valid datetime value.
        /// Value itself, if value is valid. 
        /// Default value defined, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static DateTime DateTime(object value, DateTime defaultValue)
        {
            object result = NullableDateTime(value);
            if (result == DBNull.Value)
                return defaultValue;
            // Any DateTime reaching here lies strictly between the SQL bounds, because the bound
            // values map to DBNull.
            return (DateTime)result;
        }

        /// <summary>
        /// Returns a valid datetime value.
        /// Value itself, if value is valid. 
        /// DbNull.Value, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object NullableDateTime(object value)
        {
            if (!SafeValue.IsNull(value))
            {
                try
                {
                    // A string is parsed using the current culture, so "03/04/2020" may be read as
                    // either March or April depending on the thread culture.
                    DateTime dateTime = Convert.ToDateTime(value);
                    // DateTime.MinValue, DateTime.MaxValue and both SQL bounds are all treated as
                    // "no value". A date that SqlDateTime clamped to 1753-01-01 or 9999-01-01
                    // comes back here as DBNull, so it is not returned unchanged.
                    if (dateTime == System.DateTime.MinValue || dateTime == SqlDateMinValue 
                        || dateTime == System.DateTime.MaxValue || dateTime == SqlDateMaxValue)
                        return DBNull.Value;
                    else
                        return dateTime;
                }
                catch (Exception)
                {
                    // As with the other converters, a failed conversion is reported as DBNull
                    // instead of an exception.
                    return DBNull.Value;
                }
            }

            return DBNull.Value;
        }

        /// <summary>
        /// SqlDateMaxValue to be checked in all SQLDateTime convertion operations
        /// </summary>
        public static DateTime SqlDateMaxValue
        {
            // A new DateTime is built on each read; the comparisons against it are by value, so
            // this has no effect on equality.
            get { return new DateTime(9999, 1, 1); }
        }
        /// <summary>
        /// SqlDateMinValue to be checked in all SQLDateTime convertion operations
        /// </summary>
        public static DateTime SqlDateMinValue
        {
            get
            {
                return new DateTime(1753, 1, 1);
            }
        }
        /// <summary>
        /// Default SqlDateTime
        /// </summary>
        public static readonly DateTime DefaultSqlDateTime = SqlDateMinValue;

        /// <summary>
        /// Returns a valid datetime value.
        /// Value itself, if value is valid. 
        /// SqlDateMinValue, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime SqlDateTime(object value)
        {
            return SqlDateTime(value, DefaultSqlDateTime);
        }

        /// <summary>
        /// Returns a valid datetime value.
        /// Value itself, if value is valid, and within the min and max limits defined by the
        /// MSSQL datetime. Default value defined, if value is null or invalid, or outside the limits
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static DateTime SqlDateTime(object value, DateTime defaultValue)
        {
            object result = NullableSqlDateTime(value);
            if (result == DBNull.Value)
                return EnsureValidSqlDateTime(defaultValue);

            return EnsureValidSqlDateTime((DateTime)result);
        }

        /// <summary>
        /// Returns a valid datetime value.
        /// Value itself, if value is valid. 
        /// DbNull.Value, if value is null or invalid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object NullableSqlDateTime(object value)
        {
            if (!SafeValue.IsNull(value))
            {
                try
                {
                    DateTime dateTime = Convert.ToDateTime(value);
                    // Out-of-range dates are clamped rather than rejected, so this never returns a
                    // DateTime outside the SQL bounds. For example, 1600-06-01 becomes 1753-01-01.
                    // Unlike NullableDateTime, the bound values themselves are kept and are not
                    // mapped to DBNull.
                    return EnsureValidSqlDateTime(dateTime);
                }
                catch (Exception)
                {
                    return DBNull.Value;
                }
            }

            return DBNull.Value;
        }

        /// <summary>
        /// Returns a valid DateTime
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static DateTime EnsureValidSqlDateTime(DateTime value)
        {
            // The upper bound is midnight on 9999-01-01, not the end of that year, so 9999-06-30
            // is clamped to 9999-01-01. The two checks cannot both match, so their order does not
            // affect the result.
            if (value > SqlDateMaxValue)
                return SqlDateMaxValue;
            if (value < SqlDateMinValue)
                return SqlDateMinValue;
            return value;
        }

        #endregion
    }

}
