/*
 * Pins down, one xUnit fact per helper family, the results of the shared utility classes: tolerant
 * value conversion, database-ready values, text and XML helpers, full-text predicates,
 * command-line switches, hashes and checksums, and list, date, comparer and enum helpers. Each
 * fact calls the static helpers directly with literal inputs, so the expected strings and numbers
 * here act as the specification for those helpers. The only shared state is the process
 * configuration, which is why the query-string check runs through Gui.InOwnDomain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using SyteVia.Common;
using SyteVia.Common.Cryptography;
using Xunit;

namespace SyteVia.Tests.Common
{
    public class ValueTests
    {
        [Fact]
        public void SafeValueConvertsEachFamilyAndFallsBackToTheDefault()
        {
            // Input is trimmed and matched without regard to case; "CANCEL" gives false even with
            // a true default, and a nonzero number such as "5" counts as true.
            Assert.True(SafeValue.Bool(" yes "));
            Assert.False(SafeValue.Bool("CANCEL", true));
            Assert.True(SafeValue.Bool("5"));
            // Only text that no rule recognises falls back to the supplied default.
            Assert.True(SafeValue.Bool("maybe", true));
            Assert.Null(SafeValue.NullableBool(DBNull.Value));

            Assert.Equal(12, SafeValue.Integer("12"));
            Assert.Equal(-1, SafeValue.Integer("twelve", -1));
            Assert.Null(SafeValue.NullableInteger(null));
            // Three billion exceeds Int32, so this checks that Long parses to a 64-bit value.
            Assert.Equal(3000000000L, SafeValue.Long("3000000000"));
            Assert.Equal(2.5m, SafeValue.Decimal(2.5));
            Assert.Equal(7.0, SafeValue.Double("x", 7.0));

            Assert.Equal(new DateTime(2020, 2, 3), SafeValue.DateTime("2020-02-03"));
            Assert.Equal(TimeSpan.FromMinutes(90), SafeValue.TimeSpan("01:30:00"));
            Assert.Equal("", SafeValue.String(null));
            Assert.Null(SafeValue.NullableString(DBNull.Value));

            Guid guid = Guid.NewGuid();
            Assert.Equal(guid, SafeValue.Guid(guid.ToString()));
            // Unparsable text yields Guid.Empty rather than throwing.
            Assert.Equal(Guid.Empty, SafeValue.Guid("not a guid"));
            Assert.Equal(new Uri("http://example.com/a"), SafeValue.Uri("http://example.com/a"));
            Assert.Equal(new Version(1, 2, 3), SafeValue.Version("1.2.3"));
            Assert.Equal(typeof(Uri), SafeValue.Type(typeof(Uri).AssemblyQualifiedName));
            Assert.Equal("mscorlib", SafeValue.AssemblyName(typeof(int).Assembly.FullName).Name);

            // Enum names match regardless of case, and integers map to the member with that value.
            Assert.Equal(DayOfWeek.Friday, SafeValue.Enum<DayOfWeek>("friday"));
            Assert.Equal(DayOfWeek.Monday, SafeValue.Enum<DayOfWeek>(1));
            Assert.Equal(DayOfWeek.Sunday, SafeValue.Enum<DayOfWeek>("someday", DayOfWeek.Sunday));
        }

        [Fact]
        public void GenericConversionGivesTheDefaultForBadAndMissingValues()
        {
            Assert.Equal(5, SafeValue.Generic("5", typeof(int)));
            // For a non-nullable target a bad value gives that type's default, 0 here, while the
            // nullable target on the next line gives null instead.
            Assert.Equal(0, SafeValue.Generic("five", typeof(int)));
            Assert.Null(SafeValue.Generic("five", typeof(int?)));
            // Both null and DBNull count as missing and return the explicit default.
            Assert.Equal(9, SafeValue.Generic(null, 9, typeof(int)));
            Assert.Equal(9, SafeValue.Generic(DBNull.Value, 9, typeof(int)));
            Assert.Equal(DayOfWeek.Tuesday, SafeValue.Generic(2, typeof(DayOfWeek)));
            Assert.Equal(DayOfWeek.Friday, SafeValue.Generic("Friday", typeof(DayOfWeek)));
            Assert.Equal(DayOfWeek.Friday, SafeValue.Generic<DayOfWeek>("Friday", DayOfWeek.Sunday));
            Assert.Equal(4, SafeValue.Generic<int>("four", 4));
        }

        [Fact]
        public void DbSafeValueGivesDatabaseValues()
        {
            // An empty string and Guid.Empty are treated like null and become DBNull.Value for
            // parameters.
            Assert.Equal(DBNull.Value, DbSafeValue.NullableString(""));
            Assert.Equal("a", DbSafeValue.NullableString("a"));
            Assert.Equal(DBNull.Value, DbSafeValue.NullableInteger(null));
            Assert.Equal(7, DbSafeValue.NullableInteger("7"));
            Assert.Equal(DBNull.Value, DbSafeValue.NullableGuid(Guid.Empty));
            Assert.Equal(3, DbSafeValue.Integer("x", 3));
            // Values outside the SQL date range are clamped to the SqlDateMinValue or
            // SqlDateMaxValue bounds; in-range dates pass unchanged.
            Assert.Equal(DbSafeValue.SqlDateMinValue, DbSafeValue.EnsureValidSqlDateTime(DateTime.MinValue));
            Assert.Equal(DbSafeValue.SqlDateMaxValue, DbSafeValue.EnsureValidSqlDateTime(DateTime.MaxValue));
            Assert.Equal(new DateTime(2000, 1, 1), DbSafeValue.EnsureValidSqlDateTime(new DateTime(2000, 1, 1)));
        }

        [Fact]
        public void StringUtilityTextHelpers()
        {
            // The buffer holds NUL-separated strings; the trailing double NUL must not produce
            // empty entries.
            byte[] buffer = Encoding.UTF8.GetBytes("a\0b\0\0");
            Assert.Equal(new[] { "a", "b" }, StringUtility.ByteArrayToStringArray(buffer, buffer.Length));
            Assert.Equal(new[] { "a", "b" }, StringUtility.ConvertByteArrayToStringArray(buffer, buffer.Length));
            // An empty buffer gives null, not an empty array.
            Assert.Null(StringUtility.ConvertByteArrayToStringArray(new byte[0], 0));
            Assert.Equal("ab", StringUtility.ByteArrayToString(StringUtility.StringToByteArray("ab\0"), 3));

            // The result is exactly the limit long: 5 leading characters, "..." and the last 2
            // make 10.
            Assert.Equal("Is it...w?", StringUtility.Ellipses("Is it ready now?", 10));
            Assert.Equal("abcd...", StringUtility.Ellipses("abcdefghij", 7));
            // Trailing spaces are trimmed first, so the 5-character text fits within 6 and gets no
            // ellipsis.
            Assert.Equal("short", StringUtility.Ellipses("short   ", 6));

            Assert.Equal(Color.FromArgb(255, 0, 128), StringUtility.HexToColor("#FF0080"));
            Assert.Equal("FF0080", StringUtility.ColorToHex(Color.FromArgb(255, 0, 128)));
            Assert.Equal(new byte[] { 0xAB, 0x01 }, StringUtility.HexToByte("AB01"));
            Assert.Equal("Yes", StringUtility.ToYesNo(true));
            Assert.Equal("n/a", StringUtility.ToDateString(null, "n/a"));
            Assert.Equal("a\tb", StringUtility.Unescape("a\\tb"));
            Assert.Null(StringUtility.EmptyStringToNull(""));
            // Output uses two-space indentation, "<b />" for empty elements and the platform
            // newline.
            Assert.Equal("<a>" + Environment.NewLine + "  <b />" + Environment.NewLine + "</a>", StringUtility.PrettyPrintXml("<a><b/></a>"));
            Assert.Equal("ab", StringUtility.RemoveInvalidXmlCharacters("a\u0001b"));

            // Units are binary: 1.5 × 2^30 bytes is shown as 1.50 GB with two decimals, while 512
            // stays in whole bytes.
            Assert.Equal("1.50 GB", StringUtility.GetFriendlyByteString(1.5 * 1073741824));
            Assert.Equal("512 Bytes", StringUtility.GetFriendlyByteString(512));
            // Processor speed uses decimal units: 2,400,000,000 Hz / 10^9 gives 2.40 GHz.
            Assert.Equal("2.40 GHz", StringUtility.GetFriendlyProcessorSpeedString(2400000000));

            // Subdomains are dropped down to the last two labels, but an IP address is kept whole.
            Assert.Equal("example.com", StringUtility.GetDomainFromUrl("http://www.shop.example.com/a"));
            Assert.Equal("10.0.0.1", StringUtility.GetDomainFromUrl("http://10.0.0.1/a"));
            // Parsing a query string touches System.Web, so it runs in a separate application
            // domain.
            Gui.InOwnDomain(() => Assert.Equal("2", StringUtility.ParseQueryString("a=1&b=2")["b"]));
            Assert.Equal("Hello", StringUtility.CapitalizeFirstLetter("hELLO"));
            Assert.Equal("Salt and Pepper", StringUtility.CapitalizeFirstLetterSentence("SALT AND pepper"));
            Assert.True(StringUtility.IsNumericString("12.5"));
            Assert.False(StringUtility.IsNumericString("12a"));
            // Duplicates are removed without regard to case, keeping the first occurrence.
            Assert.Equal("the cat", StringUtility.RemoveDuplicateWords("the the THE cat"));
        }

        [Fact]
        public void FullTextSearchPredicates()
        {
            // Bare words get wildcards on both sides and are joined with AND; inside parentheses
            // words get only a trailing wildcard, and an explicit OR is kept.
            Assert.Equal("\"*usb*\" AND \"*audio*\"", StringUtility.GetFullTextSearchPredicate("usb audio"));
            Assert.Equal("(\"usb*\")", StringUtility.GetFullTextSearchPredicate("(usb)"));
            Assert.Equal("(\"usb*\" AND \"audio*\") AND \"*driver*\"", StringUtility.GetFullTextSearchPredicate("(usb audio) driver"));
            Assert.Equal("\"*usb*\" OR \"*audio*\"", StringUtility.GetFullTextSearchPredicate("usb OR audio"));
        }

        [Fact]
        public void CommandLineSwitchesAreRead()
        {
            // Covers the -, -- and / prefixes, the = and : separators, a value taken from the next
            // argument, quotes stripped from a value, and a switch followed by another switch.
            CommandLineArgs args = new CommandLineArgs(new[] { "-name=Ann", "--mode:fast", "/out", "\"file.txt\"", "-verbose", "-log", "C:\\logs\\a.txt" });
            Assert.Equal("C:\\logs\\a.txt", args["log"]);
            Assert.Equal("Ann", args["name"]);
            Assert.Equal("fast", args["mode"]);
            Assert.Equal("file.txt", args["out"]);
            // A switch with no value reads as "true"; an unknown name reads as null.
            Assert.Equal("true", args["verbose"]);
            Assert.Null(args["missing"]);
        }

        [Fact]
        public void HashesAndChecksums()
        {
            // Hashes come back as hex text, two characters per byte: 16, 20, 32 and 64 bytes
            // respectively.
            Assert.Equal(32, CryptographyUtility.GetHash("abc", HashTypes.MD5).Length);
            Assert.Equal(40, CryptographyUtility.GetHash("abc", HashTypes.SHA1).Length);
            Assert.Equal(64, CryptographyUtility.GetHash("abc", HashTypes.SHA256).Length);
            Assert.Equal(128, CryptographyUtility.GetHash("abc", HashTypes.SHA512).Length);
            Assert.True(CryptographyUtility.CheckHash("abc", CryptographyUtility.GetHash("abc", HashTypes.SHA256), HashTypes.SHA256));
            // CheckHash recomputes the hash of the input and compares it with the stored one, so
            // any change to the input fails.
            Assert.False(CryptographyUtility.CheckHash("abd", CryptographyUtility.GetHash("abc", HashTypes.SHA256), HashTypes.SHA256));

            Crc16 crc = new Crc16();
            Assert.Equal(0xBB3D, crc.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
            // The byte form puts the low byte first, then two zero bytes, four bytes in all.
            Assert.Equal(new byte[] { 0x3D, 0xBB, 0, 0 }, crc.ComputeChecksumBytes(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void QuestionTypeLookupsFallBackToUnknown()
        {
            // Null and Unknown both count as empty.
            Assert.True(QuestionTypeInfo.IsNullOrEmpty((QuestionTypes?)null));
            Assert.True(QuestionTypeInfo.IsNullOrEmpty(QuestionTypes.Unknown));
            Assert.Equal(QuestionTypes.Unknown, QuestionTypeInfo.GetQuestionTypeValues("anything"));
            Assert.Null(QuestionTypeInfo.GetQuestionTypeInfo(QuestionTypes.Unknown));
            // The enum list holds Unknown alone, so every lookup here falls back to it.
            Assert.Equal(new[] { QuestionTypes.Unknown }, QuestionTypeInfo.GetQuestionTypeEnums());
            Assert.Equal(QuestionTypes.Unknown, QuestionTypeInfo.CompareQuestionTypes(null, QuestionTypes.Unknown));
        }

        private enum Fruit
        {
            /// <summary>
            /// Only Apple carries a description, so Pear exercises the fallback.
            /// </summary>
            [Description("Green apple")]
            Apple,
            Pear
        }

        [Fact]
        public void ListDateComparerAndEnumHelpers()
        {
            string a = "a", b = "b", c = "c";
            List<string> first = new List<string> { a, b };
            List<string> second = new List<string> { b, c };
            // Junction gives items present in both lists; exclusion gives items of the first that
            // are missing from the second.
            Assert.Equal(new[] { b }, ListUtility.GetListJunction<List<string>, string>(first, second));
            Assert.Equal(new[] { a }, ListUtility.GetListExclusion<List<string>, string>(first, second));
            Assert.NotSame(first, ListUtility.CloneList(first));
            Assert.Equal(first, ListUtility.CloneArray(first));

            DateTime day = new DateTime(2024, 2, 10, 13, 14, 15);
            Assert.Equal(new DateTime(2024, 2, 10), DateTimeUtility.ConvertToStartTime(day));
            // The end time can carry fractions of a second, so sub-second ticks are cut off before
            // the comparison.
            Assert.Equal(new DateTime(2024, 2, 10, 23, 59, 59), DateTimeUtility.ConvertToEndTime(day).AddTicks(-(DateTimeUtility.ConvertToEndTime(day).Ticks % TimeSpan.TicksPerSecond)));
            // 2024 is a leap year, hence 29 days in February and 366 in the year.
            Assert.Equal(29, DateTimeUtility.GetDaysInMonth(2024, 2));
            Assert.Equal(366, DateTimeUtility.GetDaysInYear(2024));

            Assert.True(ComparerHelper.Equals<string>(null, null));
            Assert.False(ComparerHelper.Equals<string>("a", null));
            // Equals returns true for two nulls and false when just one is null; for two non-null
            // values it returns null, leaving the comparison undecided.
            Assert.Null(ComparerHelper.Equals<string>("a", "b"));
            Assert.Equal(-1, ComparerHelper.Compare<string>(null, "a"));

            Assert.Equal("Green apple", EnumUtility.EnumGetDescription(Fruit.Apple));
            // A member without a Description attribute gives an empty string, not its name.
            Assert.Equal("", EnumUtility.EnumGetDescription(Fruit.Pear));
        }
    }
}
