/*
 * Helpers for the start and end of a day and for the sizes of calendar periods. Overloads without
 * a year, month or culture fill them from DateTime.Today and the current culture. Each then passes
 * the call to the fullest overload, which asks that culture's Calendar.
 */
using System;

namespace SyteVia.Common
{
    public static class DateTimeUtility
    {
        #region Convert/Get Date Utility Methods

        public static DateTime ConvertToStartTime(DateTime date)
        {
            // The seven-argument constructor produces Kind Unspecified, so a Utc or Local input
            // loses its Kind here.
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, 0);
        }

        public static DateTime ConvertToEndTime(DateTime date)
        {
            // The last whole millisecond of the day. Ticks finer than a millisecond are not
            // included, so a time with extra sub-millisecond ticks still falls after it.
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59, 999);
        }

        public static int GetDaysInMonth()
        {
            return GetDaysInMonth(DateTime.Today.Month);
        }

        /// <summary>
        /// The year is the current one, so February's count depends on whether today's year is a
        /// leap year.
        /// </summary>
        public static int GetDaysInMonth(int month)
        {
            return GetDaysInMonth(DateTime.Today.Year, month);
        }

        public static int GetDaysInMonth(int year, int month)
        {
            return GetDaysInMonth(year, month, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Year and month are read in the culture's calendar, not always the Gregorian one. Values
        /// outside that calendar's range make Calendar throw ArgumentOutOfRangeException.
        /// </summary>
        public static int GetDaysInMonth(int year, int month, System.Globalization.CultureInfo culture)
        {
            if (culture == null)
                culture = System.Globalization.CultureInfo.CurrentCulture;

            System.Globalization.Calendar cal = culture.Calendar;
            return cal.GetDaysInMonth(year, month);
        }

        public static int GetDaysInYear()
        {
            return GetDaysInYear(DateTime.Today.Year);
        }

        public static int GetDaysInYear(int year)
        {
            return GetDaysInYear(year, System.Globalization.CultureInfo.CurrentCulture);
        }

        public static int GetDaysInYear(int year, System.Globalization.CultureInfo culture)
        {
            if (culture == null)
                culture = System.Globalization.CultureInfo.CurrentCulture;

            System.Globalization.Calendar cal = culture.Calendar;
            return cal.GetDaysInYear(year);
        }

        public static int GetMonthsInYear()
        {
            return GetMonthsInYear(DateTime.Today.Year);
        }

        public static int GetMonthsInYear(int year)
        {
            return GetMonthsInYear(year, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The Gregorian calendar gives 12, but other calendars can give a different count.
        /// </summary>
        public static int GetMonthsInYear(int year, System.Globalization.CultureInfo culture)
        {
            if (culture == null)
                culture = System.Globalization.CultureInfo.CurrentCulture;

            System.Globalization.Calendar cal = culture.Calendar;
            return cal.GetMonthsInYear(year);
        }

        public static DateTime GetDateEndOfDate(DateTime date)
        {
            // Moves to midnight of the next day and steps back 1 ms, which lands on 23:59:59.999
            // of the same day. Unlike ConvertToEndTime, this keeps the input's Kind. AddDays
            // throws for the last representable day.
            return date.Date.AddDays(1).AddMilliseconds(-1);
        }

        #endregion
    }
}
