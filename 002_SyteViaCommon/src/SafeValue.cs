using System;
using System.Collections.Generic;
using System.Reflection;


namespace SyteVia.Common
{
  /// <summary>
  /// A collection of methods to provide safe access to <see cref="object"/>
  /// values returned from various data sources including System.Data.DataRows.
  /// </summary>
  public static class SafeValue
  {
      #region Default Values
      /// <summary>
      /// Specifies the default value for System.Boolean
      /// </summary>
      public const bool DefaultBool = false;
      /// <summary>
      /// Specifies the default value for System.Int16
      /// </summary>
      public const short DefaultShort = -1;
      /// <summary>
      /// Specifies the default value for System.Int32
      /// </summary>
      public const int DefaultInteger = -1;
      /// <summary>
      /// Specifies the default value for System.Int64
      /// </summary>
      public const long DefaultLong = -1;
      /// <summary>
      /// Specifies the default value for System.Decimal
      /// </summary>
      public const decimal DefaultDecimal = -1;
      /// <summary>
      /// Specifies the default value for System.Single
      /// </summary>
      public const float DefaultFloat = -1;
      /// <summary>
      /// Specifies the default value for System.Double
      /// </summary>
      public const double DefaultDouble = -1;
      /// <summary>
      /// Specifies the default value for System.DateTime
      /// </summary>
      public static readonly DateTime DefaultDateTime = System.DateTime.MinValue;
      /// <summary>
      /// Specifies the default value for System.TimeSpan
      /// </summary>
      public static readonly TimeSpan DefaultTimeSpan = System.TimeSpan.Zero;
      /// <summary>
      /// Specifies the default value for System.String
      /// </summary>
      public static readonly string DefaultString = string.Empty;
      /// <summary>
      /// Specifies the default value for System.Guid
      /// </summary>
      public static readonly Guid DefaultGuid = System.Guid.Empty;
      /// <summary>
      /// Specifies the default value for System.Uri
      /// </summary>
      public static readonly Uri DefaultUri = null;
      /// <summary>
      /// Specifies the default value for System.Version
      /// </summary>
      public static readonly Version DefaultVersion = null;
      /// <summary>
      /// Specifies the default value for System.Type
      /// </summary>
      public static readonly Type DefaultType = null;
      /// <summary>
      /// Specifies the default value for System.Reflection.AssemblyName
      /// </summary>
      public static readonly AssemblyName DefaultAssemblyName = null;
      /// <summary>
      /// Specifies the default value for System.Reflection.Assembly
      /// </summary>
      public static readonly Assembly DefaultAssembly = null;
      #endregion
      #region IsNull
      /// <summary>
      /// Determines if the specified value should be considered as a null value.
      /// </summary>
      /// <param name="value">The value to evaluate</param>
      /// <returns>True if the value is null or DBNull.Value</returns>
      public static bool IsNull(object value)
      {
          // Plain null and DBNull.Value are the only two values treated as null here. Every
          // converter in this class checks this first, so a DBNull from a data row gives the
          // caller's default and never reaches Convert, which would throw on it or turn it into 0
          // or an empty string.
          if (object.ReferenceEquals(value, null))
              return true;

          // DBNull.Value is a singleton, so a reference comparison is enough to detect it.
          if (object.ReferenceEquals(value, DBNull.Value))
              return true;

          return false;
      }
      #endregion
      #region ReferenceEquals
      /// <summary>
      /// Determines if both values reference the same object
      /// </summary>
      /// <param name="value1">The first value to compare</param>
      /// <param name="value2">The second value to compare</param>
      /// <returns>True if both values reference the same object, otherwise false</returns>
      public static bool ReferenceEquals(object value1, object value2)
      {
          // This forwards to object.ReferenceEquals so that callers inside SafeValue can use the
          // short name.
          return object.ReferenceEquals(value1, value2);
      }
      #endregion
      #region Boolean
      /// <summary>
      /// Safely converts a value to a System.Boolean with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Boolean containing the converted value, otherwise the default</returns>
      public static bool Bool(object value)
      {
          return Bool(value, DefaultBool);
      }
      /// <summary>
      /// Safely converts a value to a System.Boolean with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Boolean containing the converted value, otherwise the default</returns>
      public static bool Bool(object value, bool defaultValue)
      {
          // Every non-null string and object goes through NullableBool, so the accepted text forms
          // are the same for both overloads.
          Nullable<bool> nullableReturn;
          nullableReturn = NullableBool(value);
          if (nullableReturn.HasValue == false)
              return defaultValue;

          return nullableReturn.Value;
      }

      /// <summary>
      /// Returns a nullable System.Boolean containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Boolean containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<bool> NullableBool(object value)
      {
          return NullableBool(value, null);
      }
      /// <summary>
      /// Returns a nullable System.Boolean containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Boolean containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<bool> NullableBool(object value, Nullable<bool> defaultValue)
      {
          // This holds the numeric reading of a string that is not "true" or "false". For example,
          // "0" gives false and "5" or "-1" gives true.
          Nullable<int> intValue;
          string stringValue;

          // The null check comes before the string branch, so DBNull never reaches
          // Convert.ToBoolean, which would throw on it.
          if (IsNull(value))
              return defaultValue;

          // Strings get their own path because Convert.ToBoolean on a string accepts only "True"
          // or "False". This branch also accepts YES/NO, OK/CANCEL and numbers.
          if (value is string)
          {
              //trim spaces before conversion, since some Char strings are not trimmed by default
              stringValue = ((string)value).Trim();

              // bool.Parse is case-insensitive, so "TRUE", "true" and "True" all succeed before
              // any of the fallbacks run.
              try
              {
                  return bool.Parse(stringValue);
              }
              catch (Exception ex)
              {
                  // The passed strings are almost anything!!. OK, NO TRUE FALSE CHECKS...
                  if (string.IsNullOrEmpty(stringValue))
                      return defaultValue;

                  // The word comparisons ignore case (third argument true), so "yes", "Yes" and
                  // "YES" all give true. Words outside this fixed set fall through to the numeric
                  // test.
                  if (string.Compare(stringValue, "YES", true) == 0)
                      return true;

                  if (string.Compare(stringValue, "NO", true) == 0)
                      return false;

                  if (string.Compare(stringValue, "OK", true) == 0)
                      return true;

                  if (string.Compare(stringValue, "CANCEL", true) == 0)
                      return false;

                  // This is the last fallback. Any text that Convert.ToInt32 accepts counts as a
                  // number, and any non-zero value means true. Decimal text such as "1.5" fails
                  // here and gives the default.
                  intValue = NullableInteger(stringValue);

                  if (intValue.HasValue)
                      return (intValue.Value != 0);

              }

              // This is also reached when the string is whitespace only. Trimming makes it empty,
              // so the default is returned and the value is never treated as false.
              return defaultValue;
          }

          try
          {
              // Non-string values such as integers or decimals follow the IConvertible rules,
              // where zero means false and any other number means true. Types without IConvertible
              // throw and fall through to the default.
              return Convert.ToBoolean(value);
          }
          catch (Exception ex)
          {
              return defaultValue;
          }
      }

      #endregion
      #region DateTime

      /// <summary>
      /// Safely converts a value to a System.DateTime with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.DateTime containing the converted value, otherwise the default</returns>
      public static DateTime DateTime(object value)
      {
          return DateTime(value, DefaultDateTime);
      }
      /// <summary>
      /// Safely converts a value to a System.DateTime with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.DateTime containing the converted value, otherwise the default</returns>
      public static DateTime DateTime(object value, DateTime defaultValue)
      {
          // DefaultDateTime is DateTime.MinValue. A caller that needs to tell "no date" apart from
          // a real date should use NullableDateTime or DateTimeIsNullOrEmpty.
          Nullable<DateTime> convertedValue = NullableDateTime(value);
          if (!convertedValue.HasValue)
          {
              return defaultValue;

          }
          
          return convertedValue.GetValueOrDefault();

      }
      /// <summary>
      /// Returns a nullable System.DateTime containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.DateTime containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<DateTime> NullableDateTime(object value)
      {
          return NullableDateTime(value, new Nullable<DateTime>());
      }
      /// <summary>
      /// Returns a nullable System.DateTime containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.DateTime containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<DateTime> NullableDateTime(object value, Nullable<DateTime> defaultValue)
      {
          // The null check runs before parsing, so DBNull never reaches Convert.ToDateTime, which
          // would throw on it.
          if (IsNull(value))
              return defaultValue;

          if (value is string)
          {
              try
              {
                  // DateTime.Parse uses the current thread culture. The same text, for example
                  // "03/04/2020", can give different dates on machines with different regional
                  // settings.
                  return System.DateTime.Parse((string)value);
              }
              catch (Exception ex)
              {
              }
          }

          // A string that failed to parse falls through to here as well. Convert.ToDateTime on a
          // string parses it again and throws again, so the result is still the default.
          try
          {
              return Convert.ToDateTime(value);
          }
          catch (Exception ex)
          {
              return defaultValue;
          }

      }

      public static bool DateTimeIsNullOrEmpty(DateTime value)
      {
          // Both MinValue and MaxValue count as "no date". MinValue is what DateTime(object)
          // returns by default, and MaxValue is treated the same way.
          if (value == System.DateTime.MinValue || value == System.DateTime.MaxValue)
              return true;

          return false;
      }
      #endregion
      #region TimeSpan

      /// <summary>
      /// Safely converts a value to a System.TimeSpan with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.TimeSpan containing the converted value, otherwise the default</returns>
      public static TimeSpan TimeSpan(object value)
      {
          return TimeSpan(value, DefaultTimeSpan);
      }
      /// <summary>
      /// Safely converts a value to a System.TimeSpan with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.TimeSpan containing the converted value, otherwise the default</returns>
      public static TimeSpan TimeSpan(object value, TimeSpan defaultValue)
      {
          // DefaultTimeSpan is TimeSpan.Zero, so a zero duration and a failed conversion look the
          // same. NullableTimeSpan keeps the two apart.
          Nullable<TimeSpan> convertedValue = NullableTimeSpan(value);
          if (!convertedValue.HasValue)
          {
              return defaultValue;
          }
          return convertedValue.GetValueOrDefault();
      }
      /// <summary>
      /// Returns a nullable System.TimeSpan containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.TimeSpan containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<TimeSpan> NullableTimeSpan(object value)
      {
          return NullableTimeSpan(value, new Nullable<TimeSpan>());
      }
      /// <summary>
      /// Returns a nullable System.TimeSpan containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.TimeSpan containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<TimeSpan> NullableTimeSpan(object value, Nullable<TimeSpan> defaultValue)
      {
          // There is no Convert.ToTimeSpan, so only strings and boxed TimeSpan values are
          // accepted. Numbers such as a tick count or a number of seconds give the default.
          if (IsNull(value))
              return defaultValue;

          if (value is string)
          {
              try
              {
                  // TimeSpan.Parse expects the form [-][d.]hh:mm[:ss[.fffffff]]. For example,
                  // "1.02:30:00" is 1 day, 2 hours and 30 minutes, while a plain "90" is read as
                  // 90 days.
                  return System.TimeSpan.Parse((string)value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }

          if (value is TimeSpan)
              return (TimeSpan)value;

          // A boxed TimeSpan is returned unchanged. Every other non-string type gives the default.
          return defaultValue;


      }

      public static bool TimeSpanIsNullOrEmpty(TimeSpan value)
      {
          // Zero counts as empty here as well as MinValue and MaxValue, matching DefaultTimeSpan.
          // This means a real zero duration cannot be told apart from a missing one.
          if (value == System.TimeSpan.MinValue || value == System.TimeSpan.Zero ||
              value == System.TimeSpan.MaxValue)
              return true;

          return false;
      }
      #endregion
      #region String
      /// <summary>
      /// Safely converts a value to a System.String with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.String containing the converted value, otherwise the default</returns>
      public static string String(object value)
      {
          return String(value, DefaultString);
      }
      /// <summary>
      /// Safely converts a value to a System.String with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.String containing the converted value, otherwise the default</returns>
      public static string String(object value, string defaultValue)
      {
          string convertedString;


          // The result is never null. NullableString returns null for null, DBNull and empty text,
          // and a null default is replaced by string.Empty below.
          convertedString = NullableString(value);
          
          if (convertedString == null)
          {
              // A null default is replaced by string.Empty, so the non-nullable String overloads
              // always return a real string.
              if (defaultValue == null)
              {
                  return string.Empty;
              }
              return defaultValue;
          }

          return convertedString;
      }
      /// <summary>
      /// Returns a nullable System.String containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.String containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static string NullableString(object value)
      {
          return NullableString(value, null);
      }
      /// <summary>
      /// Returns a nullable System.String containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.String containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static string NullableString(object value, string defaultValue)
      {
          string stringReturnValue;
          // DBNull is tested before Convert.ToString, which would otherwise turn it into an empty
          // string rather than the default.
          if (IsNull(value))
              return defaultValue;

          try
          {
              // Numbers and dates are formatted with the current culture, so a decimal may come
              // out with a comma as the decimal separator on some machines.
              stringReturnValue = Convert.ToString(value);
              // An empty result counts as "no value" and gives the default. Whitespace-only text
              // is kept as it is, with no trimming, unlike the Bool path.
              if (string.IsNullOrEmpty(stringReturnValue))
                  return defaultValue;

              return stringReturnValue;
          }
          catch (Exception ex)
          {
              return defaultValue;
          }

      }
      #endregion
      #region Short
      /// <summary>
      /// Safely converts a value to a System.Int16 with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Int16 containing the converted value, otherwise the default</returns>
      public static short Short(object value)
      {
          // DefaultShort is -1, so a stored -1 cannot be told apart from a failed conversion. Use
          // NullableShort when that difference matters.
          return Short(value, DefaultShort);
      }
      /// <summary>
      /// Safely converts a value to a System.Int16 with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Int16 containing the converted value, otherwise the default</returns>
      public static short Short(object value, short defaultValue)
      {
          Nullable<short> nullableReturn;
          nullableReturn = NullableShort(value);
          if (nullableReturn.HasValue == false)
              return defaultValue;

          return nullableReturn.Value;
      }
      /// <summary>
      /// Returns a nullable System.Int16 containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Int16 containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<short> NullableShort(object value)
      {
          return NullableShort(value, new Nullable<short>());
      }
      /// <summary>
      /// Returns a nullable System.Int16 containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Int16 containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<short> NullableShort(object value, Nullable<short> defaultValue)
      {
          if (IsNull(value))
          {

              return defaultValue;
          }

          try
          {
              // Overflow throws and gives the default. For example, 40000 is above Int16.MaxValue
              // (32767), so the result is the default rather than a wrapped value.
              return Convert.ToInt16(value);
          }
          catch (Exception ex)
          {
              return defaultValue;
          }
      }
      #endregion
      #region Integer
      /// <summary>
      /// Safely converts a value to a System.Int32 with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Int32 containing the converted value, otherwise the default</returns>
      public static int Integer(object value)
      {
          // DefaultInteger is -1, so a real -1 and a failed conversion look the same.
          // NullableInteger keeps the two apart.
          return Integer(value, DefaultInteger);
      }
      /// <summary>
      /// Safely converts a value to a System.Int32 with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Int32 containing the converted value, otherwise the default</returns>
      public static int Integer(object value, int defaultValue)
      {
          Nullable<int> nullableReturn;
          nullableReturn = NullableInteger(value);
          if (nullableReturn.HasValue == false)
              return defaultValue;

          return nullableReturn.Value;
      }
      /// <summary>
      /// Returns a nullable System.Int32 containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Int32 containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<int> NullableInteger(object value)
      {
          return NullableInteger(value, new Nullable<int>());
      }
      /// <summary>
      /// Returns a nullable System.Int32 containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Int32 containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<int> NullableInteger(object value, Nullable<int> defaultValue)
      {
          Nullable<int> returnValue;
          if (IsNull(value))
          {
              return defaultValue;
          }
          else
          {
              try
              {
                  // Convert.ToInt32 rounds fractional numbers to the nearest even integer, so 2.5
                  // gives 2 and 3.5 gives 4. Fractional text such as "2.5" throws instead and
                  // gives the default. Text is parsed with the current culture.
                  returnValue = Convert.ToInt32(value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }

          return returnValue;
      }
      #endregion
      #region Long
      /// <summary>
      /// Safely converts a value to a System.Int64 with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Int64 containing the converted value, otherwise the default</returns>
      public static long Long(object value)
      {
          // DefaultLong is -1, so a real -1 and a failed conversion look the same. NullableLong
          // keeps the two apart.
          return Long(value, DefaultLong);
      }
      /// <summary>
      /// Safely converts a value to a System.Int64 with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Int64 containing the converted value, otherwise the default</returns>
      public static long Long(object value, long defaultValue)
      {
          Nullable<long> nullableReturn;
          nullableReturn = NullableLong(value);
          if (nullableReturn.HasValue == false)
              return defaultValue;
          
          return nullableReturn.Value;
      }

      /// <summary>
      /// Returns a nullable System.Int64 containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Int64 containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<long> NullableLong(object value)
      {
          return NullableLong(value, new Nullable<long>());
      }
      /// <summary>
      /// Returns a nullable System.Int64 containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Int64 containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<long> NullableLong(object value, Nullable<long> defaultValue)
      {
          if (IsNull(value))
          {
              return defaultValue;
          }
          else
          {
              try
              {
                  // Fractional numbers are rounded to the nearest even integer, the same as in
                  // NullableInteger. Out-of-range values and fractional strings give the default.
                  return Convert.ToInt64(value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }
      }
      #endregion
      #region Decimal
      /// <summary>
      /// Safely converts a value to a System.Decimal with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Decimal containing the converted value, otherwise the default</returns>
      public static decimal Decimal(object value)
      {
          // DefaultDecimal is -1, so a stored -1 and a failed conversion look the same.
          // NullableDecimal keeps the two apart.
          return Decimal(value, DefaultDecimal);
      }
      /// <summary>
      /// Safely converts a value to a System.Decimal with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Decimal containing the converted value, otherwise the default</returns>
      public static decimal Decimal(object value, decimal defaultValue)
      {
          Nullable<decimal> nullableReturn;
          nullableReturn = NullableDecimal(value);
          if (nullableReturn.HasValue == false)
              return defaultValue;

          return nullableReturn.Value;
      }

      /// <summary>
      /// Returns a nullable System.Decimal containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Decimal containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<decimal> NullableDecimal(object value)
      {
          return NullableDecimal(value, new Nullable<decimal>());
      }
      /// <summary>
      /// Returns a nullable System.Decimal containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Decimal containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<decimal> NullableDecimal(object value, Nullable<decimal> defaultValue)
      {
          Nullable<decimal> returnValue;
          if (IsNull(value))
          {
              return defaultValue;
          }
          else
          {
              try
              {
                  // Double values outside the decimal range, as well as NaN and infinities, throw
                  // here and give the default.
                  returnValue = Convert.ToDecimal(value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }

          return returnValue;
      }
      #endregion
      #region Float
      /// <summary>
      /// Safely converts a value to a System.Single with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Single containing the converted value, otherwise the default</returns>
      public static float Float(object value)
      {
          return SafeValue.Float(value, DefaultFloat);
      }
      /// <summary>
      /// Safely converts a value to a System.Single with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Single containing the converted value, otherwise the default</returns>
      public static float Float(object value, float defaultValue)
      {
          Nullable<float> nullableReturn;
          nullableReturn = NullableFloat(value);
          if (nullableReturn.HasValue == false)
              return defaultValue;
          // The cast does nothing here, because NullableFloat already returns a float.
          return (float)nullableReturn.Value;
      }
      /// <summary>
      /// Returns a nullable System.Single containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Single containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<float> NullableFloat(object value)
      {
          return NullableFloat(value, new Nullable<float>());
      }
      /// <summary>
      /// Returns a nullable System.Single containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Single containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<float> NullableFloat(object value, Nullable<float> defaultValue)
      {
          if (IsNull(value))
          {
              return defaultValue;
          }
          else
          {
              try
              {
                  // The value goes through decimal on its way to float. Doubles outside the
                  // decimal range (about ±7.9e28), NaN and infinities throw here and give the
                  // default, even though float itself could hold some of them.
                  return (float)Convert.ToDecimal(value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }
      }
      #endregion
      #region Double
      /// <summary>
      /// Safely converts a value to a System.Double with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Double containing the converted value, otherwise the default</returns>
      public static double Double(object value)
      {
          return Double(value, DefaultDouble);
      }
      /// <summary>
      /// Safely converts a value to a System.Double with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Double containing the converted value, otherwise the default</returns>
      public static double Double(object value, double defaultValue)
      {
          Nullable<double> nullableReturn;
          nullableReturn = NullableDouble(value);
          if (nullableReturn.HasValue == false)
              return defaultValue;

          // The cast does nothing here, because NullableDouble already returns a double.
          return (double)nullableReturn.Value;
      }

      /// <summary>
      /// Returns a nullable System.Double containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Double containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<double> NullableDouble(object value)
      {
          return NullableDouble(value, new Nullable<double>());
      }
      /// <summary>
      /// Returns a nullable System.Double containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Double containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<double> NullableDouble(object value, Nullable<double> defaultValue)
      {
          if (IsNull(value))
          {
              return defaultValue;
          }
          else
          {
              try
              {
                  // Unlike NullableFloat, this converts straight to double, so NaN, infinities and
                  // very large values pass through. String values are parsed with the current
                  // culture.
                  return Convert.ToDouble(value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }
      }

      #endregion

    #region Guid
      /// <summary>
      /// Safely converts a value to a System.Guid with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Guid containing the converted value, otherwise the default</returns>
      public static Guid Guid(object value)
      {
          // DefaultGuid is Guid.Empty, so an all-zero identifier and a failed conversion look the
          // same.
          return Guid(value, DefaultGuid);
      }
      /// <summary>
      /// Safely converts a value to a System.Guid with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Guid containing the converted value, otherwise the default</returns>
      public static Guid Guid(object value, Guid defaultValue)
      {
          Nullable<Guid> nullableReturn;
          nullableReturn = NullableGuid(value);
          if (nullableReturn.HasValue == false)
              return defaultValue;

          return nullableReturn.Value;
      }

      /// <summary>
      /// Returns a nullable System.Guid containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Guid containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Nullable<Guid> NullableGuid(object value)
      {
          // default(Nullable<Guid>) is null. That lets NullableGuid show "no value" apart from
          // Guid.Empty.
          return NullableGuid(value, default(Nullable<Guid>));
      }
      /// <summary>
      /// Returns a nullable System.Guid containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Guid containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Nullable<Guid> NullableGuid(object value, Nullable<Guid> defaultValue)
      {
          if (IsNull(value))
              return defaultValue;

          if (value is string)
          {
              try
              {
                  // The Guid string constructor accepts the common formats, with or without
                  // dashes, braces or parentheses. Any other text throws and gives the default.
                  return new Guid((string)value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }

          // Only strings and boxed Guid values are accepted. A byte array of 16 bytes is not
          // turned into a Guid and gives the default.
          if (value is Guid)
              return (Guid)value;

          return defaultValue;

      }
      #endregion
      #region Uri
      /// <summary>
      /// Safely converts a value to a System.Uri with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Uri containing the converted value, otherwise the default</returns>
      public static Uri Uri(object value)
      {
          return Uri(value, DefaultUri);
      }
      /// <summary>
      /// Safely converts a value to a System.Uri with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Uri containing the converted value, otherwise the default</returns>
      public static Uri Uri(object value, Uri defaultValue)
      {
          var returnValue = NullableUri(value);
          // DefaultUri is null, so when neither the conversion nor the caller's default gives a
          // value, the result is null.
          return returnValue ?? defaultValue;
      }

      /// <summary>
      /// Returns a nullable System.Uri containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Uri containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Uri NullableUri(object value)
      {
          return NullableUri(value, null);
      }
      /// <summary>
      /// Returns a nullable System.Uri containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Uri containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Uri NullableUri(object value, Uri defaultValue)
      {
          if (IsNull(value))
              return defaultValue;

          if (value is string)
          {
              try
              {
                  // The Uri constructor here needs an absolute address. A relative path such as
                  // "docs/a.html" throws and gives the default.
                  return new Uri((string)value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }

          // A Uri object is returned as it is. Any other type gives the default.
          if (value is Uri)
              return (Uri)value;

          return defaultValue;
      }
      #endregion
      #region Version
      /// <summary>
      /// Safely converts a value to a System.Version with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Version containing the converted value, otherwise the default</returns>
      public static Version Version(object value)
      {
          return Version(value, DefaultVersion);
      }
      /// <summary>
      /// Safely converts a value to a System.Version with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Version containing the converted value, otherwise the default</returns>
      public static Version Version(object value, Version defaultValue)
      {
          var returnValue = NullableVersion(value);
          // DefaultVersion is null, so without a caller default the result can be null.
          return returnValue ?? defaultValue;
      }

      /// <summary>
      /// Returns a nullable System.Version containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Version containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Version NullableVersion(object value)
      {
          return NullableVersion(value, null);
      }
      /// <summary>
      /// Returns a nullable System.Version containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Version containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Version NullableVersion(object value, Version defaultValue)
      {
          if (IsNull(value))
              return defaultValue;

          if (value is string)
          {
              try
              {
                  // The Version constructor needs two to four dot-separated numbers. For example,
                  // "1.2" works, while "1" or "1.2-beta" throws and gives the default.
                  return new Version((string)value);
              }
              catch (Exception ex)
              {
                  return defaultValue;
              }
          }

          if (value is Version)
              return (Version)value;

          return defaultValue;
      }
      #endregion
      #region Type
      /// <summary>
      /// Safely converts a value to a System.Type with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Type containing the converted value, otherwise the default</returns>
      public static Type Type(object value)
      {
          return Type(value, DefaultType);
      }
      /// <summary>
      /// Safely converts a value to a System.Type with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Type containing the converted value, otherwise the default</returns>
      public static Type Type(object value, Type defaultValue)
      {
          var returnValue = NullableType(value);
          // DefaultType is null, so without a caller default the result can be null.
          return returnValue ?? defaultValue;
      }

      /// <summary>
      /// Returns a nullable System.Type containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Type containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Type NullableType(object value)
      {
          return NullableType(value, null);
      }
      /// <summary>
      /// Returns a nullable System.Type containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Type containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Type NullableType(object value, Type defaultValue)
      {
          if (IsNull(value))
              return defaultValue;

          // A Type is checked before any string handling, so an existing Type object is returned
          // as it is, with no lookup.
          if (value is Type)
              return (Type)value;

          if (value is string)
          {
              try
              {
                  // The first attempt uses Type.GetType, with throwOnError so that a failure lands
                  // in the catch, and with ignoreCase. This finds assembly-qualified names, plus
                  // plain names in mscorlib and the calling assembly.
                  return System.Type.GetType((string)value, true, true);
              }
              catch
              {
              }

              // The second attempt treats the same text as an assembly name and tries to load it.
              // For a name like "Ns.Cls", the dot fallback in NullableAssemblyName can lead to
              // loading an assembly called "Ns".
              var assemblyName = Assembly(value);

              // DefaultAssembly is null, so this test really means "an assembly was loaded".
              if (assemblyName != DefaultAssembly)
              {
                  try
                  {
                      // The type is looked up again inside that assembly, using the full original
                      // text as the type name, ignoring case.
                      return assemblyName.GetType((string)value, true, true);
                  }
                  catch
                  {
                  }
              }

              try
              {
                  // The last attempt searches the entry assembly. GetEntryAssembly can return null
                  // in some hosts, and the catch then turns the resulting exception into the
                  // default.
                  return System.Reflection.Assembly.GetEntryAssembly().GetType((string)value, true, true);
              }
              catch
              {
                  return defaultValue;
              }
          }
          // Values that are neither a Type nor a string give the default.
          return defaultValue;
      }
      #endregion
      #region AssemblyName
      /// <summary>
      /// Safely converts a value to a System.Reflection.AssemblyName with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Reflection.AssemblyName containing the converted value, otherwise the default</returns>
      public static AssemblyName AssemblyName(object value)
      {
          return AssemblyName(value, DefaultAssemblyName);
      }
      /// <summary>
      /// Safely converts a value to a System.Reflection.AssemblyName with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Reflection.AssemblyName containing the converted value, otherwise the default</returns>
      public static AssemblyName AssemblyName(object value, AssemblyName defaultValue)
      {
          var returnValue = NullableAssemblyName(value);
          // DefaultAssemblyName is null, so without a caller default the result can be null.
          return returnValue ?? defaultValue;
      }
      /// <summary>
      /// Returns a nullable System.Reflection.AssemblyName containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Reflection.AssemblyName containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static AssemblyName NullableAssemblyName(object value)
      {
          return NullableAssemblyName(value, null);
      }
      /// <summary>
      /// Returns a nullable System.Reflection.AssemblyName containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Reflection.AssemblyName containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static AssemblyName NullableAssemblyName(object value, AssemblyName defaultValue)
      {
          if (IsNull(value))
              return defaultValue;

          if (value is string)
          {

              AssemblyName assemblyName;

              try
              {
                  assemblyName = new AssemblyName((string)value);

                  return assemblyName;

              }
              catch
              {
                  try
                  {
                      // When the text is not a valid display name, the part after the last dot is
                      // cut off. For example, "Lib.dll" becomes "Lib". If there is no dot,
                      // LastIndexOf returns -1, Substring throws, and the result is the default.
                      var lastDot = ((string)value).LastIndexOf('.');
                      var assemblyDll = ((string)value).Substring(0, lastDot);

                      assemblyName = new AssemblyName(assemblyDll);

                      return assemblyName;
                  }
                  catch
                  {
                      return defaultValue;
                  }
                  
              }
          }

          // An AssemblyName object is returned as it is.
          if (value is AssemblyName)
              return (AssemblyName)value;

          // For a loaded Assembly, the name is rebuilt from its FullName through the string path.
          if (value is Assembly)
              return NullableAssemblyName(((Assembly)value).FullName, defaultValue);

          return defaultValue;
      }
      #endregion
      #region Assembly
      /// <summary>
      /// Safely converts a value to a System.Reflection.Assembly with the default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A System.Reflection.Assembly containing the converted value, otherwise the default</returns>
      public static Assembly Assembly(object value)
      {
          return Assembly(value, DefaultAssembly);
      }
      /// <summary>
      /// Safely converts a value to a System.Reflection.Assembly with a default value if a conversion is not
      /// possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>A System.Reflection.Assembly containing the converted value, otherwise the default</returns>
      public static Assembly Assembly(object value, Assembly defaultValue)
      {
          var returnValue = NullableAssembly(value);
          // DefaultAssembly is null, so without a caller default the result can be null.
          return returnValue ?? defaultValue;
      }
      /// <summary>
      /// Returns a nullable System.Reflection.Assembly containing the converted value, or a null value
      /// if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <returns>A nullable System.Reflection.Assembly containing the converted value, or a null value
      /// if a conversion is not possible</returns>
      public static Assembly NullableAssembly(object value)
      {
          return NullableAssembly(value, null);
      }
      /// <summary>
      /// Returns a nullable System.Reflection.Assembly containing the converted value, or the specified
      /// default value if a conversion is not possible.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if a conversion is not possible</param>
      /// <returns>A nullable System.Reflection.Assembly containing the converted value, or the specified
      /// default if a conversion is not possible</returns>
      public static Assembly NullableAssembly(object value, Assembly defaultValue)
      {
          if (IsNull(value))
              return defaultValue;

          if (value is AssemblyName)
          {
              try
              {
                  // Assembly.Load resolves through the normal load context. It returns the
                  // already-loaded assembly when there is one, and otherwise probes for the file.
                  // A failure to load gives the default.
                  return System.Reflection.Assembly.Load((AssemblyName)value);
              }
              catch
              {
                  return defaultValue;
              }
          }

          if (value is string)
          {
              try
              {
                  // attempt to convert to AssemblyName and return the assmebly
                  AssemblyName assemblyName = AssemblyName(value);

                  // DefaultAssemblyName is null, so this test really means "the name parsed".
                  if (assemblyName != DefaultAssemblyName)
                      return NullableAssembly(assemblyName, defaultValue);
              }
              catch
              {
              }

              // This is reached when the name could not be parsed or an exception was caught. The
              // load itself is attempted only once, through the recursive call above.
              return defaultValue;
          }

          // An Assembly object is returned as it is. Any other type gives the default.
          if (value is Assembly)
              return (Assembly)value;

          return defaultValue;
      }

      #endregion
      #region Enum
      /// <summary>
      /// Safely converts a value to the specified enumeration value.
      /// </summary>
      /// <typeparam name="T">The enumeration to convert the value to</typeparam>
      /// <param name="value">The value to convert to an enumeration</param>
      /// <returns>Returns the converted enumeration; if a conversion error happens the default value
      /// for the enumeration is returned</returns>
      public static T Enum<T>(object value)
      {
          // default(T) is the enumeration value 0, even when the enumeration has no member with
          // that value.
          return Enum<T>(value, default(T));
      }
      /// <summary>
      /// Safely converts a value to the specified enumeration value.
      /// </summary>
      /// <typeparam name="T">The enumeration to convert the value to</typeparam>
      /// <param name="value">The value to convert to an enumeration</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>Returns the converted enumeration; if a conversion error happens the default value
      /// for the enumeration is returned</returns>
      public static T Enum<T>(object value, T defaultValue)
      {
          try
          {
              // Text is parsed by member name, ignoring case. Enum.ToObject accepts any integer
              // value without checking it against the defined members. For example, 99 becomes
              // (T)99, not the default. Unknown names, null and non-integer types throw here and
              // give the default.
              if (value is string)
                  return (T)System.Enum.Parse(typeof(T), (string)value, true);
              return (T)System.Enum.ToObject(typeof(T), value);
          }
          catch
          {
          }
          return defaultValue;
      }

      /// <summary>
      /// Safely converts a value to the specified enumeration value.
      /// </summary>
      /// <typeparam name="T">The enumeration to convert the value to</typeparam>
      /// <param name="value">The value to convert to an enumeration</param>
      /// <returns>Returns the converted enumeration; if a conversion error happens the default value
      /// for the enumeration is returned</returns>
      public static T Enum<T>(int value) where T : struct
      {
          // Because T is constrained to struct, this overload is chosen for int arguments in place
          // of the object overload.
          return Enum<T>(value, default(T));
      }
      /// <summary>
      /// Safely converts a value to the specified enumeration value.
      /// </summary>
      /// <typeparam name="T">The enumeration to convert the value to</typeparam>
      /// <param name="value">The value to convert to an enumeration</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>Returns the converted enumeration; if a conversion error happens the default value
      /// for the enumeration is returned</returns>
      public static T Enum<T>(int value, T defaultValue) where T : struct
      {
          try
          {
              // Values that are not defined members are still kept. For example, 99 becomes (T)99.
              // The call throws, giving the default, only when T is not an enumeration type.
              return (T)System.Enum.ToObject(typeof(T), value);
          }
          catch
          {
          }
          return defaultValue;

      }

      /// <summary>
      /// Safely converts a value to the specified enumeration value.
      /// </summary>
      /// <typeparam name="T">The enumeration to convert the value to</typeparam>
      /// <param name="value">The value to convert to an enumeration</param>
      /// <returns>Returns the converted enumeration; if a conversion error happens the default value
      /// for the enumeration is returned</returns>
      public static T Enum<T>(string value) where T : struct
      {
          // This overload is chosen for string arguments in place of the object overload.
          return Enum<T>(value, default(T));
      }
      /// <summary>
      /// Safely converts a value to the specified enumeration value.
      /// </summary>
      /// <typeparam name="T">The enumeration to convert the value to</typeparam>
      /// <param name="value">The value to convert to an enumeration</param>
      /// <param name="defaultValue">The value to return if the conversion is not possible</param>
      /// <returns>Returns the converted enumeration; if a conversion error happens the default value
      /// for the enumeration is returned</returns>
      public static T Enum<T>(string value, T defaultValue) where T : struct
      {
          try
          {
              // Names are matched ignoring case, and comma lists such as "A, B" combine flags.
              // Numeric text such as "5" is also accepted and becomes (T)5, even if no member has
              // that value. Null or unknown names throw and give the default.
              return (T)System.Enum.Parse(typeof(T), value, true);
          }
          catch
          {
          }
          return defaultValue;
      }
      /// <summary>
      /// Safely converts a value to the specified enumeration value.
      /// </summary>
      /// <param name="value">The value to convert to an enumeration</param>
      /// <param name="enumType">The target enumeration to convert the value to</param>
      /// <returns>Returns the converted enumeration; if a conversion error happens the default value
      ///  for the enumeration is returned</returns>
      public static object Enum(object value, Type enumType)
      {
          // Without a caller default, the result is null when the conversion fails.
          return Enum(value, null, enumType);
      }
      /// <summary>
      /// Returns the value of an enumeration based on its underlying value. If the value is not present
      /// the default value is returned
      /// </summary>
      /// <param name="enumType">The type of the enumeration</param>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">The value to return if the value to convert is invalid</param>
      /// <returns>Returns the enumeration of the specified type or the default value (if specified)</returns>
      public static object Enum(object value, object defaultValue, Type enumType)
      {
          try
          {
              // This has the same rules as the generic version. Text is parsed by name, integers
              // become the enumeration value without a membership check, and anything else gives
              // the default. The argument order here is value, default, type.
              if (value is string)
                  return System.Enum.Parse(enumType, (string)value, true);
              return System.Enum.ToObject(enumType, value);
          }
          catch (Exception ex)
          {
          }
          return defaultValue;
      }
      #endregion
      #region Generic

      /// <summary>
      /// Attempts to convert a value to a specified value object. If no value is passed no conversion is attempted.
      /// If a conversion error occurs or an invalid value is passed the type's default value (null for reference types) is returned.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="convertToType">The type we are trying to convert our value to.
      /// Example: typeof(int) </param>
      /// <returns>Object</returns>
      public static object Generic(object value, Type convertToType)
      {
          // The default is the target type's own default: null for reference and nullable types,
          // zero or false for other value types.
          return Generic(value, (convertToType != null && convertToType.IsValueType) ? Activator.CreateInstance(convertToType) : null, convertToType);
      }
      /// <summary>
      /// Attempts to convert a value to a specified value object. If no value is passed no conversion is attempted.
      /// If a conversion error occurs or an invalid value is passed the default value is returned.
      /// </summary>
      /// <param name="value">The value to convert</param>
      /// <param name="convertToType">The type we are trying to convert our value to.
      /// Example: typeof(int) </param>
      /// <param name="defaultValue">Value to be assigned as a default value, if the original value is empty or NULL</param>
      /// <returns>Object. If fails to convert, returns the default value</returns>
      public static object Generic(object value, object defaultValue, Type convertToType)
      {
          // A null or DBNull input gives the caller's default, as Generic<T> does.
          if (IsNull(value))
              return defaultValue;

          // With no target type there is nothing to convert to, so the input is returned as it is.
          if (IsNull(convertToType))
              return value;

          // *** If it's the same type as source simply return the value
          Type lvValueType = value.GetType();

          // When the types already match, the same object is returned without any conversion.
          if (convertToType == lvValueType)
              return value;

          // For string input, the converter is looked up for the target type instead of for
          // string, because string's own converter can only produce strings.
          if (lvValueType == typeof(string))
              lvValueType = convertToType;

          // *** Lookup the TypeConverter for the output type
          System.ComponentModel.TypeConverter converter;
          try
          {
              // A TypeConverter for the target type can usually convert only to string or
              // descriptors, so CanConvertTo often returns false here. Most real conversions then
              // fall through to the type checks below.
              converter = System.ComponentModel.TypeDescriptor.GetConverter(lvValueType);
              if (converter.CanConvertTo(convertToType))
              {
                  // Any exception from the converter is swallowed, and the type checks below are
                  // tried instead.
                  return converter.ConvertTo(value, convertToType);
              }
          }
          catch
          {
          }


          // *** Internal Type Handling ****

          if (convertToType == typeof(string))
              return String(value, (string)defaultValue);

          if (convertToType == typeof(int))
              return Integer(value, (int)defaultValue);


          if (convertToType == typeof(Nullable<int>))
              return NullableInteger(value, (Nullable<int>)defaultValue);


          if (convertToType == typeof(decimal))
              return Decimal(value, (decimal)defaultValue);

          if (convertToType == typeof(Nullable<decimal>))
              return NullableDecimal(value, (Nullable<decimal>)defaultValue);

          if (convertToType == typeof(float))
              return Float(value, (float)defaultValue);

          if (convertToType == typeof(Nullable<float>))
              return NullableFloat(value, (Nullable<float>)defaultValue);


          if (convertToType == typeof(double))
              return Double(value, (double)defaultValue);


          if (convertToType == typeof(Nullable<double>))
              return NullableDouble(value, (Nullable<double>)defaultValue);


          if (convertToType == typeof(Uri))
              return Uri(value, (Uri)defaultValue);


          if (convertToType == typeof(DateTime))
              return DateTime(value, (DateTime)defaultValue);


          if (convertToType == typeof(Nullable<DateTime>))
              return NullableDateTime(value, (Nullable<DateTime>)defaultValue);



          if (convertToType == typeof(bool))
              return Bool(value, (bool)defaultValue);

          if (convertToType == typeof(Nullable<bool>))
              return NullableBool(value, (Nullable<bool>)defaultValue);

          if (convertToType == typeof(long))
              return Long(value, (long)defaultValue);

          if (convertToType == typeof(Nullable<long>))
              return NullableLong(value, (Nullable<long>)defaultValue);


          if (convertToType == typeof(short))
              return Short(value, (short)defaultValue);

          if (convertToType == typeof(Nullable<short>))
              return NullableShort(value, (Nullable<short>)defaultValue);


          if (convertToType == typeof(Guid))
              return Guid(value, (Guid)defaultValue);

          if (convertToType == typeof(Nullable<Guid>))
              return NullableGuid(value, (Nullable<Guid>)defaultValue);



          if (convertToType == typeof(Version))
              return Version(value, (Version)defaultValue);


          if (convertToType == typeof(TimeSpan))
              return TimeSpan(value, (TimeSpan)defaultValue);


          if (convertToType == typeof(Nullable<TimeSpan>))
              return NullableTimeSpan(value, (Nullable<TimeSpan>)defaultValue);

          if (convertToType == typeof(System.Type))
              return Type(value, (System.Type)defaultValue);

          // Enumeration targets are checked last, after all the explicit types. The Enum overload
          // called here takes the default before the type.
          if (convertToType.IsEnum)
              return Enum(value, defaultValue, convertToType);


          // Targets not listed above, such as byte or AssemblyName, give the default without any
          // conversion attempt.
          return defaultValue;
      }
      /// <summary>
      /// Attempts to convert a value to a specified value object. If no value is passed no conversion is attempted.
      /// If a conversion error occurs or an invalid value is passed null is returned.
      /// </summary>
      /// <typeparam name="T">The type to convert the value to the original type</typeparam>
      /// <param name="value">The value to convert</param>
      /// <returns>Returns default value for Type.T</returns>
      public static T Generic<T>(object value)
      {
          // default(T) is null for reference and nullable types, and zero or false for value
          // types.
          return Generic<T>(value, default(T));
      }
      /// <summary>
      /// Attempts to convert a value to a specified value object. If no value is passed no conversion is attempted.
      /// If a conversion error occurs or an invalid value is passed default value is returned
      /// </summary>
      /// <typeparam name="T">The type to convert the value to the original type</typeparam>
      /// <param name="value">The value to convert</param>
      /// <param name="defaultValue">Value to be assigned as a default value, if the original value is empty or NULL</param>
      /// <returns>Returns default value for Type.T. If fails to convert, returns the default value</returns>
      public static T Generic<T>(object value, T defaultValue)
      {
          // Unlike the non-generic Generic, this returns the caller's default for null and DBNull.
          if (IsNull(value))
              return defaultValue;

          // *** If it's the same type as source simply return the value
          Type lvValueType = value.GetType();
          // Nullable<X> is a separate type from X. A boxed int and typeof(int?) do not match here,
          // so that case goes through the converter or the checks below.
          Type convertToType = typeof(T);

          // When the types already match, the value is cast directly and no conversion runs.
          if (convertToType == lvValueType)
              return (T)value;

          // The converter is looked up for the target type, not for string, for the same reason as
          // in the non-generic version.
          if (lvValueType == typeof(string))
              lvValueType = convertToType;

          // *** Lookup the TypeConverter for the output type
          System.ComponentModel.TypeConverter converter;
          try
          {
              converter = System.ComponentModel.TypeDescriptor.GetConverter(lvValueType);

              if (converter.CanConvertTo(convertToType))
              {
                  // A converter failure is caught below, so the explicit type checks still get a
                  // chance.
                  return (T)converter.ConvertTo(value, convertToType);
              }
          }
          catch (InvalidOperationException)
          {
          }
          catch (Exception ex)
          {
          }

          // *** Internal Type Handling ****

          if (typeof(T) == typeof(string))
              return (T)(object)String(value, (string)(object)defaultValue);

          // The double cast through object is needed because the compiler cannot turn a generic T
          // into int directly. At run time T is int here, so the unboxing always succeeds.
          if (typeof(T) == typeof(int))
              return (T)(object)Integer(value, (int)(object)defaultValue);


          // A default of null becomes a null Nullable<int>, so the unboxing cannot throw here.
          if (typeof(T) == typeof(Nullable<int>))
              return (T)(object)NullableInteger(value, (Nullable<int>)(object)defaultValue);


          if (typeof(T) == typeof(decimal))
              return (T)(object)Decimal(value, (decimal)(object)defaultValue);

          if (typeof(T) == typeof(Nullable<decimal>))
              return (T)(object)NullableDecimal(value, (Nullable<decimal>)(object)defaultValue);

          if (typeof(T) == typeof(float))
              return (T)(object)Float(value, (float)(object)defaultValue);

          if (typeof(T) == typeof(Nullable<float>))
              return (T)(object)NullableFloat(value, (Nullable<float>)(object)defaultValue);


          if (typeof(T) == typeof(double))
              return (T)(object)Double(value, (double)(object)defaultValue);


          if (typeof(T) == typeof(Nullable<double>))
              return (T)(object)NullableDouble(value, (Nullable<double>)(object)defaultValue);


          if (typeof(T) == typeof(Uri))
              return (T)(object)Uri(value, (Uri)(object)defaultValue);


          if (typeof(T) == typeof(DateTime))
              return (T)(object)DateTime(value, (DateTime)(object)defaultValue);


          if (typeof(T) == typeof(Nullable<DateTime>))
              return (T)(object)NullableDateTime(value, (Nullable<DateTime>)(object)defaultValue);



          if (typeof(T) == typeof(bool))
              return (T)(object)Bool(value, (bool)(object)defaultValue);

          if (typeof(T) == typeof(Nullable<bool>))
              return (T)(object)NullableBool(value, (Nullable<bool>)(object)defaultValue);

          if (typeof(T) == typeof(long))
              return (T)(object)Long(value, (long)(object)defaultValue);

          if (typeof(T) == typeof(Nullable<long>))
              return (T)(object)NullableLong(value, (Nullable<long>)(object)defaultValue);


          if (typeof(T) == typeof(short))
              return (T)(object)Short(value, (short)(object)defaultValue);

          if (typeof(T) == typeof(Nullable<short>))
              return (T)(object)NullableShort(value, (Nullable<short>)(object)defaultValue);


          if (typeof(T) == typeof(Guid))
              return (T)(object)Guid(value, (Guid)(object)defaultValue);

          if (typeof(T) == typeof(Nullable<Guid>))
              return (T)(object)NullableGuid(value, (Nullable<Guid>)(object)defaultValue);



          if (typeof(T) == typeof(Version))
              return (T)(object)Version(value, (Version)(object)defaultValue);


          if (typeof(T) == typeof(TimeSpan))
              return (T)(object)TimeSpan(value, (TimeSpan)(object)defaultValue);


          if (typeof(T) == typeof(Nullable<TimeSpan>))
              return (T)(object)NullableTimeSpan(value, (Nullable<TimeSpan>)(object)defaultValue);

          // This check comes before IsEnum, but since Type is never an enumeration, the order of
          // the two does not change the result.
          if (typeof(T) == typeof(Type))
              return (T)(object)Type(value, (Type)(object)defaultValue);

          // This resolves to Enum<T>(object, T), which has no struct constraint. String input is
          // parsed by name; other input follows the rules of System.Enum.ToObject.
          if (typeof(T).IsEnum)
              return Enum<T>(value, defaultValue);

          // Target types not handled above, such as byte, char or AssemblyName, give the default
          // without any conversion attempt.
          return defaultValue;
      }
      #endregion
  }
}
