using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace SyteVia.Common.Types
{
    /// <summary>
    /// Defines a data type describing a persons name.
    /// </summary>
    [Serializable]
    public struct PersonName : ISerializable, ICloneable, IEquatable<PersonName>, IEquatable<PersonName?>, IEquatable<string>, IComparable, IComparable<PersonName>, IComparable<PersonName?>, IComparable<string>
    {
        #region Static Members

        // Regex singletons - thread safe
        private static Regex oRegex = null;
        private static PersonName _Empty;

        static PersonName()
        {
            // The default value: every string and the suffix array are null and _HasData is false.
            PersonName._Empty = new PersonName();
            // Runs once per AppDomain, after the null field initializer. An invalid pattern would
            // throw from the type initializer and make the whole type unusable.
            RegexInitialize();
        }

        /// <summary>
        /// Provides an empty instance of the PersonName type.
        /// </summary>
        public static PersonName Empty
        {
            // PersonName is a struct, so this returns a copy; setting properties on it leaves the
            // shared instance unchanged.
            get { return PersonName._Empty; }
        }

        /// <summary>
        /// Determines if a PersonName instance contains data.
        /// </summary>
        /// <param name="name">PersonName instance for evaluation.</param>
        /// <returns>True if the PersonName argument does not contain a reference.</returns>
        public static bool IsNullOrEmpty(PersonName name) { return name._HasData == false; }

        /// <summary>
        /// Determines if a PersonName instance is null or contains data.
        /// </summary>
        /// <param name="name">PersonName instance for evaluation.</param>
        /// <returns>True if the PersonName argument does not contain a reference.</returns>
        public static bool IsNullOrEmpty(PersonName? name)
        {
            if (SafeValue.IsNull(name)) return true; // NULL type?
            if (name.HasValue == false) return true; // Good reference type?
            // Reports only on first, middle and last; Prefix and suffixes are not considered.
            return name.Value._HasData == false;
        }

        /// <summary>
        /// Compares a PersonName instance against an object.
        /// </summary>
        /// <param name="objA">First person name instance to compare.</param>
        /// <param name="objB">Second object to compare - object is converted to PersonName instance.</param>
        /// <returns>Zero objA and objB are equal, integer less than objA is less than objB, 
        /// or integer greater than zero if objA is greater than objB.</returns>
        public static int Compare(object objA, object objB) { return Compare(objA, objB, false); }

        /// <summary>
        /// Compares a PersonName instance against an object.
        /// </summary>
        /// <param name="objA">First person name instance to compare.</param>
        /// <param name="objB">Second object to compare - object is converted to PersonName instance.</param>
        /// <param name="compareLastName">Determines if person names are compared on last name first.</param>
        /// <returns>Zero objA and objB are equal, integer less than objA is less than objB, 
        /// or integer greater than zero if objA is greater than objB.</returns>
        public static int Compare(object objA, object objB, bool compareLastName)
        {
            // Strings are parsed; anything else that is not a PersonName, including null, becomes
            // Empty. A comparison against it then compares against an empty key, which sorts
            // before any name with text.
            PersonName nameA = PersonName.FromObject(objA);
            PersonName nameB = PersonName.FromObject(objB);
            return Compare(nameA, nameB, compareLastName);
        }

        /// <summary>
        /// Compares a PersonName instance against another PersonName instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>Zero nameA and nameB are equal, integer less than nameA is less than nameB, 
        /// or integer greater than zero if nameA is greater than nameB.</returns>
        public static int Compare(PersonName nameA, PersonName nameB) { return Compare(nameA, nameB, false); }

        /// <summary>
        /// Compares a PersonName instance against another PersonName instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <param name="compareLastName">Determines if names are compared on basis of last name first.</param>
        /// <returns>Zero nameA and nameB are equal, integer less than nameA is less than nameB, 
        /// or integer greater than zero if nameA is greater than nameB.</returns>
        public static int Compare(PersonName nameA, PersonName nameB, Boolean compareLastName)
        {
            // Case-insensitive comparison under the current culture, applied to keys that are
            // already lowercased.
            if (compareLastName) return string.Compare(nameA.PersonNameAlphaLastNameFirst, nameB.PersonNameAlphaLastNameFirst, true);
            return string.Compare(nameA.PersonNameAlpha, nameB.PersonNameAlpha, true);
        }

        /// <summary>
        /// Compares a PersonName instance against another PersonName instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>Zero nameA and nameB are equal, integer less than nameA is less than nameB, 
        /// or integer greater than zero if nameA is greater than nameB.</returns>
        public static int Compare(PersonName nameA, PersonName? nameB) { return Compare(nameA, nameB, false); }

        /// <summary>
        /// Compares a PersonName instance against another PersonName instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <param name="compareLastName">Determines if names are compared on basis of last name first.</param>
        /// <returns>Zero nameA and nameB are equal, integer less than nameA is less than nameB, 
        /// or integer greater than zero if nameA is greater than nameB.</returns>
        public static int Compare(PersonName nameA, PersonName? nameB, Boolean compareLastName)
        {
            // A null nullable is compared as Empty, so any name with key text sorts after it.
            if (SafeValue.IsNull(nameB) || nameB.HasValue == false) return Compare(nameA, Empty, compareLastName);
            return Compare(nameA, nameB.Value, compareLastName);
        }

        /// <summary>
        /// Determines if a PersonName instance has the same value as another instance.
        /// </summary>
        /// <param name="objA">First person name instance to compare.</param>
        /// <param name="objB">Second person name instance to compare.</param>
        /// <returns>True if objA and objB have same values.</returns>
        public static bool Equals(object objA, object objB)
        {
            PersonName nameA = PersonName.FromObject(objA);
            PersonName nameB = PersonName.FromObject(objB);
            return Equals(nameA, nameB);
        }

        /// <summary>
        /// Determines if a PersonName instance has the same value as another instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>True if nameA has the same name values for all name portions as nameB.</returns>
        public static bool Equals(PersonName nameA, PersonName nameB)
        {
            // Equality uses the alpha key with case ignored, so Prefix never affects it. Any two
            // objects FromObject cannot convert both become Empty and compare equal.
            return string.Compare(nameA.PersonNameAlpha, nameB.PersonNameAlpha, true) == 0;
        }

        /// <summary>
        /// Determines if a PersonName instance has the same value as another instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>True if nameA has the same name values for all name portions as nameB.</returns>
        public static bool Equals(PersonName nameA, PersonName? nameB)
        {
            // A null nullable equals only names whose alpha key is empty.
            if (SafeValue.IsNull(nameB) || nameB.HasValue == false) return Equals(nameA, Empty);
            return Equals(nameA, nameB.Value);
        }

        /// <summary>
        /// Converts an object instance into a PersonName instance instance.
        /// </summary>
        /// <param name="convert">Object instance to convert.</param>
        /// <returns>A valid PersonName instance from the object supplied or a PersonName.Empty instance if none 
        /// can be derived.</returns>
        public static PersonName FromObject(object convert)
        {
            // Is it a string?
            if (convert is string) return new PersonName((string)convert);

            // Is value nullable?
            if (convert is PersonName?)
            {
                if (SafeValue.IsNull(convert) == false) return (PersonName)convert;
            }

            // Is value of correct type
            if (convert is PersonName) return (PersonName)convert;

            // Don't know what it is
            return PersonName.Empty;
        }

        /// <summary>
        /// Converts a name string into a PersonName instance or throws an exception if name string is not usable.
        /// </summary>
        /// <param name="name">Name string to convert.</param>
        /// <returns>PersonName based on name string.</returns>
        public static PersonName Parse(string name) { return new PersonName(PersonName.ParseName(name)); }

        /// <summary>
        /// Converts a name string into a PersonName instance or returns PersonName.Empty if name string is not usable.
        /// </summary>
        /// <param name="name">Name string to convert.</param>
        /// <returns>PersonName based on name string or PersonName.Empty if parse fails.</returns>
        public static PersonName TryParse(string name)
        {
            // Any exception, including the one from a null name, gives Empty, which cannot be told
            // apart from a blank name.
            PersonName value;

            try
            {
                value = PersonName.Parse(name);
            }
            catch (Exception)
            {
                value = PersonName.Empty;
            }

            return value;
        }

        /// <summary>
        /// Converts a name string into a PersonName instance or returns null if name string is not usable.
        /// </summary>
        /// <param name="name">Name string to convert.</param>
        /// <returns>PersonName based on name string or null if parse fails.</returns>
        public static PersonName? TryParseNullable(string name)
        {
            PersonName? value;

            try
            {
                value = PersonName.Parse(name);
            }
            catch (Exception)
            {
                // Unlike TryParse, a failure gives null here, so callers can tell it apart from a
                // blank name.
                value = null;
            }

            return value;
        }

        private static void RegexInitialize()
        {
            // IgnorePatternWhitespace drops the spaces and tabs inside this pattern and treats (?#
            // ) as comments, so input whitespace is matched only where \s appears. Name parts
            // allow only letters and hyphens, in either case. The accepted forms are "LastName,
            // FirstName MiddleName" or "FirstName MiddleName LastName", with an optional leading
            // Mrs, Mr, Miss, Dr or Prof and an optional period after it. Suffixes follow.
            string regexVar = "(?# Disable Case Sensitivity, Enable IgnorePatternWhitespace, Disable Multi/Single-Line)(?ix-ms)(?# Match any known name prefix first)^(\\b(?'prefix'(Mrs)|(Mr)|(Miss)|(Dr)|(Prof))\\b)? [\\.]?[\\s]* (\t\t(?# Match 'LastName, FirstName' or 'FirstName LastName')\t( (?'lastname'\\b[a-z-]*\\b)[,] | (?'firstname'\\b[a-z-]*\\b) ) [\\s]* (\t\t(?# If 'LastName,' set is 'LastName, FirstName MiddleName' else set is 'FirstName MiddleName LastName' )\t\t(?(lastname) (\t\t\t\t(?# If MiddleName exists, it will succeed FirstName after a ' ' followed by an optional '.')\t\t\t\t(?(?=(\\b[a-z-]*\\b[\\s]+\\b[a-z-]*\\b)) (\t\t\t\t\t\t(?'firstname'\\b[a-z-]*\\b)[\\s]+(?'middlename'\\b[a-z-]*\\b)\t\t\t\t\t)|(\t\t\t\t\t\t(?'firstname'\\b[a-z-]*\\b)\t\t\t\t\t)\t\t\t\t) [\\.]?\t\t\t)|(\t\t\t\t(?# If MiddleName exists, it will precede LastName followed by an optional '.' and a mandatory ' ')\t\t\t\t(?(?=(\\b[a-z-]*\\b[\\.]?[\\s]+)) (\t\t\t\t\t\t(?'middlename'\\b[a-z-]*\\b)[\\.]?[\\s]*(?'lastname'\\b[a-z-]*\\b)\t\t\t\t\t)|(\t\t\t\t\t\t(?'lastname'\\b[a-z-]*\\b)\t\t\t\t\t)\t\t\t\t)\t\t\t)\t\t)\t\t(?# \t\t\tIf Suffixes Exist, Expected format is ', Suffix, Suffix...'\t\t\tExcept, If First, Middle and Last Names complete, suffixes can be delimited by space only\t\t)\t\t(?( (?=[,]+) | ((?(firstname))(?(middlename))(?(lastname))) ) (\t\t\t\t([,]*[\\s]*(?'suffix'\\b[a-z-]*\\b)?)* \t\t\t)|(\t\t\t\t([\\s]*[a-z-,\\.]*)\t\t\t)\t\t)\t))$";

            // One compiled instance is shared by all parses; Match may be called on it from
            // several threads.
            oRegex = new Regex(regexVar, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
        }

        private static ParsedNameData ParseName(string name)
        {
            // Parts not set below stay null.
            ParsedNameData o = new ParsedNameData();

            // All Preprocessors - Once
            name = name.Trim();
            // The Trim above throws on a null name; Parse lets that out and TryParse turns it into
            // Empty. A blank or whitespace-only name leaves every part null, so the resulting
            // instance has no data.
            if (string.IsNullOrEmpty(name) == false)
            {
                Match oMatch = PersonName.oRegex.Match(name);
                if (oMatch.Success)
                {
                    o.Prefix = oMatch.Groups["prefix"].ToString();
                    o.FirstName = oMatch.Groups["firstname"].ToString();
                    o.MiddleName = oMatch.Groups["middlename"].ToString();
                    o.LastName = oMatch.Groups["lastname"].ToString();
                    CaptureCollection suffixes = oMatch.Groups["suffix"].Captures;
                    if (suffixes.Count > 0)
                    {
                        // The array length is the capture count, and the suffix group can capture
                        // empty text. Those slots stay null, and FullNameFormat skips them while
                        // string.Join treats them as empty.
                        o.Suffixes = (string[])Array.CreateInstance(typeof(string), suffixes.Count);
                        for (int i = 0; i < o.Suffixes.Length; i++)
                        {
                            if (string.IsNullOrEmpty(suffixes[i].Value)) continue;
                            o.Suffixes[i] = suffixes[i].Value;
                        }
                    }
                    else { o.Suffixes = new string[0]; }
                }
                else
                {
                    // Input the pattern does not match is kept whole as FirstName. Suffixes stays
                    // null here and the constructor replaces it with an empty array.
                    o.FirstName = name;
                }
            }

            return o;
        }

        #endregion

        #region Instance Members

        /// <summary>
        /// _HasData is set by the constructors and the property setters. The cache fields below use
        /// String.Empty to mean "not built yet", so a format whose result is empty is rebuilt on
        /// every read.
        /// </summary>
        private bool _HasData;
        private string _Prefix;
        private string _FirstName;
        private string _MiddleName;
        private string _LastName;
        private string[] _Suffixes;
        private string _BasicName;
        private string _BasicNameLastNameFirst;
        private string _FullName;
        private string _FullNameLastNameFirst;
        private string _PersonNameAlpha;
        private string _PersonNameAlphaLastNameFirst;

        /// <summary>
        /// Constructor string name to use to parse and assign member variables.
        /// </summary>
        /// <param name="name">Source name of person (string) to parse into name parts.</param>
        public PersonName(string name) : this(PersonName.ParseName(name)) { ;  }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        public PersonName(PersonName name) : this(name._Prefix, name._FirstName, name._MiddleName, name._LastName, name._Suffixes)
        {
            // Takes the source's flag rather than the value recomputed from the copied fields.
            this._HasData = name._HasData;
        }

        /// <summary>
        /// Full Constructor - Private as variables should be set by inputing a name string.
        /// </summary>
        private PersonName(ParsedNameData o) : this(o.Prefix, o.FirstName, o.MiddleName, o.LastName, o.Suffixes) { ;  }

        /// <summary>
        /// Serialization Constructor
        /// </summary>
        private PersonName(SerializationInfo info, StreamingContext context) : this(info.GetString("Prefix"), info.GetString("FirstName"), info.GetString("MiddleName"), info.GetString("LastName"), (string[])info.GetValue("Suffixes", typeof(string[]))) { ;  }

        /// <summary>
        /// Full Constructor - Normally (real world usage) this should never be used if you want to set these variables, 
        /// instead instantiate an empty object and assign member variables as needed.
        /// </summary>
        /// <param name="firstName">The first name portion of a full name string or NULL if not applicable.</param>
        /// <param name="lastName">The last name portion of a full name string or NULL if not applicable.</param>
        public PersonName(string firstName, string lastName) : this (String.Empty, firstName, String.Empty, lastName, new string[0]) { ;  }

        /// <summary>
        /// Full Constructor - Normally (real world usage) this should never be used if you want to set these variables, 
        /// instead instantiate an empty object and assign member variables as needed.
        /// </summary>
        /// <param name="firstName">The first name portion of a full name string or NULL if not applicable.</param>
        /// <param name="middleName">The middle name portion of a full name string or NULL if not applicable.</param>
        /// <param name="lastName">The last name portion of a full name string or NULL if not applicable.</param>
        public PersonName(string firstName, string middleName, string lastName) : this(String.Empty, firstName, middleName, lastName, new string[0]) { ;  }

        /// <summary>
        /// Full Constructor - Normally (real world usage) this should never be used if you want to set these variables, 
        /// instead instantiate an empty object and assign member variables as needed.
        /// </summary>
        /// <param name="firstName">The first name portion of a full name string or NULL if not applicable.</param>
        /// <param name="middleName">The middle name portion of a full name string or NULL if not applicable.</param>
        /// <param name="lastName">The last name portion of a full name string or NULL if not applicable.</param>
        /// <param name="suffixes">An array of all name suffixes or NULL of none exist.</param>
        public PersonName(string firstName, string middleName, string lastName, string[] suffixes) : this(String.Empty, firstName, middleName, lastName, suffixes) { ;  }
        
        /// <summary>
        /// Full Constructor - Normally (real world usage) this should never be used if you want to set these variables, 
        /// instead instantiate an empty object and assign member variables as needed.
        /// </summary>
        /// <param name="prefix">The rank portion of a full name string or NULL if not applicable.</param>
        /// <param name="firstName">The first name portion of a full name string or NULL if not applicable.</param>
        /// <param name="middleName">The middle name portion of a full name string or NULL if not applicable.</param>
        /// <param name="lastName">The last name portion of a full name string or NULL if not applicable.</param>
        public PersonName(string prefix, string firstName, string middleName, string lastName) : this(prefix, firstName, middleName, lastName, new string[0]) { ;  }

        /// <summary>
        /// Full Constructor - Normally (real world usage) this should never be used if you want to set these variables, 
        /// instead instantiate an empty object and assign member variables as needed.
        /// </summary>
        /// <param name="prefix">The rank portion of a full name string or NULL if not applicable.</param>
        /// <param name="firstName">The first name portion of a full name string or NULL if not applicable.</param>
        /// <param name="middleName">The middle name portion of a full name string or NULL if not applicable.</param>
        /// <param name="lastName">The last name portion of a full name string or NULL if not applicable.</param>
        /// <param name="suffixes">An array of all name suffixes or NULL of none exist.</param>
        public PersonName(string prefix, string firstName, string middleName, string lastName, string[] suffixes)
        {
            // Assign properties to private members
            this._Prefix = prefix;
            this._FirstName = firstName;
            this._MiddleName = middleName;
            this._LastName = lastName;

            // Copy suffixes or set to a zero length array of suffixes.
            if (suffixes != null)
            {
                // The caller's array is copied, so later edits to it do not reach this instance.
                this._Suffixes = (string[])Array.CreateInstance(typeof(string), suffixes.Length);
                suffixes.CopyTo(this._Suffixes, 0);
            }
            else { this._Suffixes = new string[0]; }

            // Invalidate derived member variables
            this._PersonNameAlpha = String.Empty;
            // The getters treat String.Empty as "not built yet" and rebuild on the next read.
            this._PersonNameAlphaLastNameFirst = String.Empty;
            this._BasicName = String.Empty;
            this._BasicNameLastNameFirst = String.Empty;
            this._FullName = String.Empty;
            this._FullNameLastNameFirst = String.Empty;

            // Determine of this instance has name data
            this._HasData = string.IsNullOrEmpty(this._FirstName) == false ||
                            string.IsNullOrEmpty(this._MiddleName) == false ||
                            string.IsNullOrEmpty(this._LastName) == false;
        }

        /// <summary>
        /// Prefix portion of the complete name
        /// </summary>
        public string Prefix
        {
            get { return this._Prefix; }
            // Clears the cached formats and keys so they are rebuilt on the next read, and sets
            // again whether the name has data.
            set { this._Prefix = value; this.InvalidateDerived(); }
        }

        /// <summary>
        /// First name portion of the complete name
        /// </summary>
        public string FirstName
        {
            get { return this._FirstName; }
            set { this._FirstName = value; this.InvalidateDerived(); }
        }

        /// <summary>
        /// Middle name or middle initial portion of the complete name
        /// </summary>
        public string MiddleName
        {
            get { return this._MiddleName; }
            set { this._MiddleName = value; this.InvalidateDerived(); }
        }
        
        /// <summary>
        /// Last name portion of the complete name
        /// </summary>
        public string LastName
        {
            get { return this._LastName; }
            set { this._LastName = value; this.InvalidateDerived(); }
        }
        
        /// <summary>
        /// Suffix or multiple suffixes of a name.
        /// </summary>
        /// <remarks>
        /// A name may contain multiple suffixes usually delimited by a comma separator or space.
        /// </remarks>
        public string[] Suffixes
        { 
            get 
            { 
                // default(PersonName), including Empty, has a null array. The getter swaps in an
                // empty one, and on a struct copy that change stays with the copy. The stored
                // array itself is returned, and changing its elements does not clear formats
                // already cached.
                if (this._Suffixes == null) this._Suffixes = new string[0];
                return this._Suffixes; 
            }
        }

        /// <summary>
        /// Basic name or most name values.
        /// </summary>
        /// <example>
        /// Basic                   = FirstName MiddleName LastName
        /// BasicLastNameFirst      = LastName, FirstName MiddleName
        /// </example>
        public string BasicName
        {
            get
            {
                if (string.IsNullOrEmpty(this._BasicName))
                {
                    System.Text.StringBuilder oName = new System.Text.StringBuilder();
                    // Nothing is built without a FirstName, so a name with only a last name gives
                    // "". For example, "Ann", "M", "Lee" gives "Ann M Lee".
                    if (!string.IsNullOrEmpty(this.FirstName))
                    {
                        oName.Append(this.FirstName);
                        if (!string.IsNullOrEmpty(this.MiddleName)) oName.Append(" " + this.MiddleName);
                        if (!string.IsNullOrEmpty(this.LastName)) oName.Append(" " + this.LastName);
                    }
                    this._BasicName = oName.ToString();
                }
                return this._BasicName;
            }
        }
        
        /// <summary>
        /// Basic Last Name First name or most name values.
        /// </summary>
        /// <example>
        /// Basic                   = FirstName MiddleName LastName
        /// BasicLastNameFirst      = LastName, FirstName MiddleName
        /// </example>
        public string BasicNameLastNameFirst
        {
            get
            {
                if (string.IsNullOrEmpty(this._BasicNameLastNameFirst))
                {
                    System.Text.StringBuilder oName = new System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(this.FirstName))
                    {
                        // For example, "Ann", "M", "Lee" gives "Lee, Ann M". Without a last name
                        // it gives "Ann M", and without a first name it gives "".
                        if (!string.IsNullOrEmpty(this.LastName)) oName.Append(this.LastName + ", ");
                        oName.Append(this.FirstName);
                        if (!string.IsNullOrEmpty(this.MiddleName)) oName.Append(" " + this.MiddleName);
                    }
                    this._BasicNameLastNameFirst = oName.ToString();
                }
                return this._BasicNameLastNameFirst;
            }
        }

        /// <summary>
        /// Full Name portion.
        /// </summary>
        /// <example>
        /// FullName                = Prefix FirstName MiddleName LastName, Suffix
        /// FullNameLastNameFirst   = Prefix LastName, FirstName MiddleName, Suffix
        /// </example>
        public string FullName
        {
            get
            {
                // For example, prefix "Dr", basic "Ann M Lee" and suffixes {"Jr", "PhD"} give "Dr
                // Ann M Lee, Jr, PhD".
                if (string.IsNullOrEmpty(this._FullName)) this._FullName = this.FullNameFormat(this.BasicName);
                return this._FullName;
            }
        }

        /// <summary>
        /// Full Name Last Name First portion.
        /// </summary>
        /// <example>
        /// FullName                = Prefix FirstName MiddleName LastName, Suffix
        /// FullNameLastNameFirst   = Prefix LastName, FirstName MiddleName, Suffix
        /// </example>
        public string FullNameLastNameFirst
        {
            get
            {
                // The prefix goes in front of the last name, giving for example "Dr Lee, Ann M,
                // Jr".
                if (string.IsNullOrEmpty(this._FullNameLastNameFirst)) this._FullNameLastNameFirst = this.FullNameFormat(this.BasicNameLastNameFirst);
                return this._FullNameLastNameFirst;
            }
        }

        /// <summary>
        /// PersonNameAlpha - Used as a custom name format for. (First Name, Last Name, Middle Name, Suffix)
        /// </summary>
        private string PersonNameAlpha
        {
            get
            {
                // The key runs first, last, middle, then suffixes, with no separators, and is
                // lowercased. Prefix is left out, so names that differ only by prefix compare
                // equal. For example, "Ann", "M", "Lee", {"Jr"} gives "annleemjr".
                if (string.IsNullOrEmpty(this._PersonNameAlpha))
                    this._PersonNameAlpha = string.Format("{0}{1}{2}{3}", this.FirstName, this.LastName, this.MiddleName, string.Join("", this.Suffixes)).ToLower();
                return this._PersonNameAlpha;
            }
        }

        /// <summary>
        /// PersonNameAlphaLastNameFirst - Used as a custom name format for. (Last Name, First Name, Middle Name, Suffix).
        /// </summary>
        private string PersonNameAlphaLastNameFirst
        {
            get
            {
                // Same key with the last name leading. For example, "Ann", "M", "Lee", {"Jr"}
                // gives "leeannmjr".
                if (string.IsNullOrEmpty(this._PersonNameAlphaLastNameFirst))
                    this._PersonNameAlphaLastNameFirst = string.Format("{0}{1}{2}{3}", this.LastName, this.FirstName, this.MiddleName, string.Join("", this.Suffixes)).ToLower();
                return this._PersonNameAlphaLastNameFirst;
            }
        }

        /// <summary>
        /// Gets a hash code for indexing object
        /// </summary>
        public override int GetHashCode() { return this.PersonNameAlpha.GetHashCode(); }

        /// <summary>
        /// Converts this type to it's string description.
        /// </summary>
        /// <returns>The full name or basic name formatted string value.</returns>
        public override string ToString() { return this.FullName; }

        /// <summary>
        /// Determines if a PersonName instance has the same value as another instance.
        /// </summary>
        /// <param name="item">First object to compare.</param>
        /// <param name="obj">Second object to compare.</param>
        /// <returns>True if objA has the same name values for all name portions as objB.</returns>
        public static bool operator ==(PersonName item, object obj) { return PersonName.Equals(item, obj); }

        /// <summary>
        /// Determines if a PersonName instance has the same value as another instance.
        /// </summary>
        /// <param name="nameA">Fisrt person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>True if nameA has the same name values for all name portions as nameB.</returns>
        public static bool operator ==(PersonName nameA, PersonName nameB) { return PersonName.Equals(nameA, nameB); }
        
        /// <summary>
        /// Determines if a PersonName instance has the same value as another instance.
        /// </summary>
        /// <param name="item">First object to compare.</param>
        /// <param name="obj">Second object to compare.</param>
        /// <returns>True if objA has the same name values for all name portions as objB.</returns>
        public static bool operator !=(PersonName item, object obj) { return PersonName.Equals(item, obj) == false; }
        
        /// <summary>
        /// Determines if a PersonName instance has the same value as another instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>True if nameA has the same name values for all name portions as nameB.</returns>
        public static bool operator !=(PersonName nameA, PersonName nameB) { return PersonName.Equals(nameA, nameB) == false; }
        
        /// <summary>
        /// Determines if a PersonName instance has a value greater than another instance.
        /// </summary>
        /// <param name="item">First object to compare.</param>
        /// <param name="obj">Second object to compare.</param>
        /// <returns>True if objA has a greater value than objB based on name value comparison.</returns>
        public static bool operator >(PersonName item, object obj) 
        { 
            // The object overloads go through FromObject, so comparing against a string parses it
            // first.
            int nResult = PersonName.Compare(item, obj);
            return nResult > 0;
        }

        /// <summary>
        /// Determines if a PersonName instance has the same value as another instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>True if nameA has a greater value than nameB based on name value comparison.</returns>
        public static bool operator >(PersonName nameA, PersonName nameB) 
        {
            int nResult = PersonName.Compare(nameA, nameB);
            return nResult > 0;
        }

        /// <summary>
        /// Determines if a PersonName instance has a value greater or equal to another instance.
        /// </summary>
        /// <param name="item">First object to compare.</param>
        /// <param name="obj">Second object to compare.</param>
        /// <returns>True if objA has a greater or equal value than objB based on name value comparison.</returns>
        public static bool operator >=(PersonName item, object obj) 
        { 
            int nResult = PersonName.Compare(item, obj);
            return nResult >= 0;
        }
        
        /// <summary>
        /// Determines if a PersonName instance has a value greater or equal to another instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>True if nameA has a greater or equal value than nameB based on name value comparison.</returns>
        public static bool operator >=(PersonName nameA, PersonName nameB) 
        {
            int nResult = PersonName.Compare(nameA, nameB);
            return nResult >= 0;
        }

        /// <summary>
        /// Determines if a PersonName instance has a value less than another instance.
        /// </summary>
        /// <param name="item">First object to compare.</param>
        /// <param name="obj">Second object to compare.</param>
        /// <returns>True if objA has a less than value than objB based on name value comparison.</returns>
        public static bool operator <(PersonName item, object obj) 
        { 
            int nResult = PersonName.Compare(item, obj);
            return nResult < 0;
        }
        
        /// <summary>
        /// Determines if a PersonName instance has a value less than another instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>True if nameA has a value less than nameB based on name value comparison.</returns>
        public static bool operator <(PersonName nameA, PersonName nameB) 
        {
            int nResult = PersonName.Compare(nameA, nameB);
            return nResult < 0;
        }

        /// <summary>
        /// Determines if a PersonName instance has a value less or equal to another instance.
        /// </summary>
        /// <param name="item">First object to compare.</param>
        /// <param name="obj">Second object to compare.</param>
        /// <returns>True if objA has a less or equal value than objB based on name value comparison.</returns>
        public static bool operator <=(PersonName item, object obj) 
        { 
            int nResult = PersonName.Compare(item, obj);
            return nResult <= 0;
        }

        /// <summary>
        /// Determines if a PersonName instance has a value less or equal to another instance.
        /// </summary>
        /// <param name="nameA">First person name instance to compare.</param>
        /// <param name="nameB">Second person name instance to compare.</param>
        /// <returns>True if nameA has a less or equal value than nameB based on name value comparison.</returns>
        public static bool operator <=(PersonName nameA, PersonName nameB) 
        {
            int nResult = PersonName.Compare(nameA, nameB);
            return nResult <= 0;
        }

        /// <summary>
        /// Converts a PersonName type to a string type.
        /// </summary>
        /// <param name="name">PersonName instance to convert to string type.</param>
        public static explicit operator string(PersonName name) 
        { 
            // The null string goes through the implicit conversion and TryParse, so it becomes
            // Empty, and the PersonName overload of != compares alpha keys. Any name with no
            // first, middle, last or suffix text therefore yields String.Empty here, even when
            // Prefix is set.
            if (name != (PersonName)(string)null) return name.ToString();
            return String.Empty; 
        }

        /// <summary>
        /// Converts a string type to a PersonName type.
        /// </summary>
        /// <param name="name">String instance to convert to PersonName type.</param>
        public static implicit operator PersonName(string name) { return PersonName.TryParse(name); }

        /// <summary>
        /// Populates a SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">StreamingContext that contains contextual information about the source or destination.</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match the ones read by the serialization constructor. Suffixes is
            // read through its getter, so it is never null. _HasData and the caches are not
            // stored; the constructor recomputes the flag and resets the caches.
            info.AddValue("FirstName", this.FirstName);
            info.AddValue("MiddleName", this.MiddleName);
            info.AddValue("LastName", this.LastName);
            info.AddValue("Prefix", this.Prefix);
            info.AddValue("Suffixes", this.Suffixes);
        }

        /// <summary>
        /// Create a copy of this PersonName instance.
        /// </summary>
        /// <returns>Returns a copy of this PersonName instance.</returns>
        object ICloneable.Clone() { return new PersonName(this); }

        /// <summary>
        /// Compares two PersonName instances.
        /// </summary>
        /// <param name="name">PersonName instance to compare to this instance.</param>
        /// <returns>Zero objA and objB are equal, integer less than objA is less than objB, 
        /// or integer greater than zero if objA is greater than objB.</returns>
        int IComparable<string>.CompareTo(string name) { return PersonName.Compare(this, (PersonName)name); }

        /// <summary>
        /// Compares two PersonName instances.
        /// </summary>
        /// <param name="name">PersonName instance to compare to this instance.</param>
        /// <returns>Zero objA and objB are equal, integer less than objA is less than objB, 
        /// or integer greater than zero if objA is greater than objB.</returns>
        int IComparable<PersonName>.CompareTo(PersonName name) { return PersonName.Compare(this, name); }

        /// <summary>
        /// Compares two PersonName instances.
        /// </summary>
        /// <param name="name">PersonName instance to compare to this instance.</param>
        /// <returns>Zero objA and objB are equal, integer less than objA is less than objB, 
        /// or integer greater than zero if objA is greater than objB.</returns>
        int IComparable<PersonName?>.CompareTo(PersonName? name) { return PersonName.Compare(this, name); }

        /// <summary>
        /// Compares two PersonName instances.
        /// </summary>
        /// <param name="obj">Object instance to compare to this instance.</param>
        /// <returns>Zero objA and objB are equal, integer less than objA is less than objB, 
        /// or integer greater than zero if objA is greater than objB.</returns>
        int IComparable.CompareTo(object obj) { return PersonName.Compare(this, obj); }

        /// <summary>
        /// Compares two PersonName instances.
        /// </summary>
        /// <param name="obj">Object instance to compare to this instance.</param>
        /// <returns>Zero objA and objB are equal, integer less than objA is less than objB, 
        /// or integer greater than zero if objA is greater than objB.</returns>
        public int CompareTo(object obj) { return PersonName.Compare(this, obj); }

        /// <summary>
        /// Compares two PersonName instances.
        /// </summary>
        /// <param name="name">PersonName instance to compare to this instance.</param>
        /// <returns>True if nameA has the same name values for all name portions as nameB.</returns>
        bool IEquatable<string>.Equals(string name) { return PersonName.Equals(this, (PersonName)name); }
        
        /// <summary>
        /// Compares two PersonName instances.
        /// </summary>
        /// <param name="name">PersonName instance to compare to this instance.</param>
        /// <returns>True if nameA has the same name values for all name portions as nameB.</returns>
        bool IEquatable<PersonName>.Equals(PersonName name) { return PersonName.Equals(this, name); }
        
        /// <summary>
        /// Compares two PersonName instances.
        /// </summary>
        /// <param name="name">PersonName instance to compare to this instance.</param>
        /// <returns>True if nameA has the same name values for all name portions as nameB.</returns>
        bool IEquatable<PersonName?>.Equals(PersonName? name) { return PersonName.Equals(this, name); }

        /// <summary>
        /// Determines if two objects are the same type and have the same value.
        /// </summary>
        /// <param name="obj">objB - Second object instance to evaluate.</param>
        /// <returns>True if two objects (this) and (objB) are the same type and contain the same value.</returns>
        public override bool Equals(object obj) { return PersonName.Equals(this, obj); }
        
        #region Implementation

        private string FullNameFormat(string name)
        {
            // Builds [Prefix ]name[, Suffix...]. A prefix on an empty name still gets its trailing
            // space, so "Dr" and "" give "Dr ".
            string fullName = name;
            string[] suffixes;
            int suffixCount;

            // Name Structure : [PREFIX][, SUFFIX, SUFFIX, ...]
            if (string.IsNullOrEmpty(this.Prefix) == false) fullName = this.Prefix + " " + fullName;

            // Handle suffixes to make sure formatting is correct
            if (this.Suffixes.Length > 0)
            {
                suffixes = this.Suffixes;
                for (suffixCount = 0; suffixCount < suffixes.Length; suffixCount++)
                {   
                    // Skips the null or empty slots ParseName can leave in the suffix array.
                    if (string.IsNullOrEmpty(suffixes[suffixCount])) continue;
                    fullName = fullName + ", " + suffixes[suffixCount];
                }
            }

            return fullName;
        }

        /// <summary>
        /// Clears the four display caches; each getter rebuilds its value when it finds
        /// String.Empty.
        /// </summary>
        private void InvalidateDerived()
        {
            // Invalidate derived member variables
            this._PersonNameAlpha = String.Empty;
            this._PersonNameAlphaLastNameFirst = String.Empty;
            this._BasicName = String.Empty;
            this._BasicNameLastNameFirst = String.Empty;
            this._FullName = String.Empty;
            this._FullNameLastNameFirst = String.Empty;

            // Determine of this instance has name data
            this._HasData = string.IsNullOrEmpty(this._FirstName) == false ||
                            string.IsNullOrEmpty(this._MiddleName) == false ||
                            string.IsNullOrEmpty(this._LastName) == false;
        }

        /// <summary>
        /// Carries the parts from ParseName into the constructor; unset fields are null.
        /// </summary>
        private struct ParsedNameData
        {
            public string Prefix;
            public string FirstName;
            public string MiddleName;
            public string LastName;
            public string[] Suffixes;
        }

        #endregion
      
        #endregion
    }
}
