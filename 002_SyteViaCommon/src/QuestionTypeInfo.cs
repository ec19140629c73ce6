/*
 * An attribute for QuestionTypes members that carries an enum value, a bit flag, a description and
 * a supported flag. Static methods read it back by reflection. GetQuestionTypeEnums caches every
 * enum value. GetQuestionTypes walks those values and caches each member's first QuestionTypeInfo
 * attribute in a dictionary, skipping members that have none. Every other lookup, filter and
 * comparison runs over that cached dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SyteVia.Common
{
    [AttributeUsage(AttributeTargets.All)]
    public class QuestionTypeInfo : Attribute
    {
        #region Private Members

        private bool _isSupported = true;
        private const string _attributeSeparator = ",";
        /// <summary>
        /// Null until the first GetQuestionTypes call fills it; after that the same instance is
        /// reused.
        /// </summary>
        private static Dictionary<QuestionTypes, QuestionTypeInfo> _questionTypes = null;
        private static QuestionTypes[] _questionTypeEnums = null;

        #endregion

        #region Private Datamembers

        private long _bitFlag;
        /// <summary>
        /// This value, cast back to QuestionTypes, is what lookups and comparisons report. It is
        /// not the member the attribute is attached to.
        /// </summary>
        private int _enumValue;
        private string _description;

        #endregion

        #region Public Primitive Static Methods

        /// <summary>
        /// A missing value counts as empty, just like Unknown.
        /// </summary>
        public static bool IsNullOrEmpty(System.Nullable<QuestionTypes> questionType)
        {
            if (!questionType.HasValue)
                return true;

            return IsNullOrEmpty(questionType.Value);
        }

        public static bool IsNullOrEmpty(QuestionTypes questionType)
        {
            return (questionType == QuestionTypes.Unknown);
        }

        public static Dictionary<QuestionTypes, QuestionTypeInfo> GetQuestionTypes()
        {
            // Callers receive the cached dictionary itself, so any change they make to it is seen
            // by every later lookup.
            if (_questionTypes == null)
            {
                _questionTypes = new Dictionary<QuestionTypes, QuestionTypeInfo>();
                QuestionTypes[] questionTypes = GetQuestionTypeEnums();

                for (int i = 0; i < questionTypes.Length; i++)
                {
                    QuestionTypes questionType = questionTypes[i];
                    QuestionTypeInfo info = null;

                    try
                    {
                        Type type = typeof(QuestionTypes);
                        // The member is found by the name from ToString, and only the first match
                        // is read.
                        MemberInfo[] infos = type.GetMember(questionType.ToString());
                        if (infos != null && infos.Length > 0)
                        {
                            object[] attributes = infos[0].GetCustomAttributes(typeof(QuestionTypeInfo), true);
                            if (attributes != null && attributes.Length > 0)
                                info = (QuestionTypeInfo)attributes[0];
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // A member without the attribute gets no entry, so GetQuestionTypeInfo returns
                    // null for it.
                    if (info != null)
                        _questionTypes.Add(questionType, info);
                }
            }

            return _questionTypes;
        }

        public static QuestionTypeInfo GetQuestionTypeInfo(System.Nullable<QuestionTypes> questionType)
        {
            if (IsNullOrEmpty(questionType))
                return null;

            return GetQuestionTypeInfo(questionType.Value);
        }

        public static QuestionTypeInfo GetQuestionTypeInfo(QuestionTypes questionType)
        {
            Dictionary<QuestionTypes, QuestionTypeInfo> dictionary = GetQuestionTypes();
            if (dictionary.ContainsKey(questionType))
                return dictionary[questionType];
            else
                return null;
        }

        public static QuestionTypes[] GetQuestionTypeEnums()
        {
            if (_questionTypeEnums == null)
            {
                List<QuestionTypes> questionTypes = new List<QuestionTypes>();
                // Enum.GetValues returns the constants sorted by their unsigned value.
                foreach (QuestionTypes questionType in Enum.GetValues(typeof(QuestionTypes)))
                {
                    questionTypes.Add(questionType);
                }

                _questionTypeEnums = questionTypes.ToArray();
            }

            return _questionTypeEnums;
        }

        /// <summary>
        /// Returns the enum of every type whose BitFlag shares any bit with bitFlags.
        /// </summary>
        public static QuestionTypes[] GetQuestionTypeEnumsFromBitFlags(long bitFlags)
        {
            List<QuestionTypes> questionTypes = new List<QuestionTypes>();
            foreach (QuestionTypeInfo info in GetQuestionTypeValues())
            {
                // Any shared bit is enough. A BitFlag of 6 (binary 110) matches a mask of 2, and a
                // mask of 0 matches nothing.
                if ((info.BitFlag & bitFlags) != 0)
                {
                    questionTypes.Add(info.QuestionTypeEnum);
                }
            }

            return questionTypes.ToArray();
        }

        /// <summary>
        /// Uses the same any-bit filter as GetQuestionTypeEnumsFromBitFlags but returns the
        /// attribute objects themselves.
        /// </summary>
        public static QuestionTypeInfo[] GetQuestionTypeValuesFromBitFlags(long bitFlags)
        {
            List<QuestionTypeInfo> questionTypeInfos = new List<QuestionTypeInfo>();
            foreach (QuestionTypeInfo info in GetQuestionTypeValues())
            {
                if ((info.BitFlag & bitFlags) != 0)
                {
                    questionTypeInfos.Add(info);
                }
            }

            return questionTypeInfos.ToArray();
        }

        public static List<QuestionTypeInfo> GetQuestionTypeValues()
        {
            // A new list is built on every call, in the dictionary's enumeration order.
            List<QuestionTypeInfo> questionTypeInfos = new List<QuestionTypeInfo>();
            foreach (KeyValuePair<QuestionTypes, QuestionTypeInfo> kv in GetQuestionTypes())
            {
                questionTypeInfos.Add(kv.Value);
            }

            return questionTypeInfos;
        }

        public static QuestionTypes GetQuestionTypeValues(string questionType)
        {
            QuestionTypes questionTypes = QuestionTypes.Unknown;
            foreach (QuestionTypeInfo info in GetQuestionTypeValues())
            {
                // The Description is checked before the enum name, and both checks ignore case.
                // The first info matching either check wins. A null query matches an info whose
                // Description is also null, because string.Compare treats two nulls as equal.
                if (string.Compare(info.Description, questionType, true) == 0)
                {
                    questionTypes = info.QuestionTypeEnum;
                    break;
                }

                if (string.Compare(info.QuestionTypeEnum.ToString(), questionType, true) == 0)
                {
                    questionTypes = info.QuestionTypeEnum;
                    break;
                }
            }

            // Unknown when nothing matched.
            return questionTypes;
        }

        public static QuestionTypes CompareQuestionTypes(System.Nullable<QuestionTypes> questionType1, System.Nullable<QuestionTypes> questionType2)
        {
            // If either side is empty, the answer is Unknown without any lookup.
            if (IsNullOrEmpty(questionType1))
            {
                return QuestionTypes.Unknown;
            }

            if (IsNullOrEmpty(questionType2))
            {
                return QuestionTypes.Unknown;
            }

            return CompareQuestionTypes(questionType1.Value, questionType2.Value);
        }

        public static QuestionTypes CompareQuestionTypes(QuestionTypes questionType1, QuestionTypes questionType2)
        {
            // Both types need an attribute entry, because info1 and info2 are used without a null
            // check.
            QuestionTypeInfo info1 = GetQuestionTypeInfo(questionType1);
            QuestionTypeInfo info2 = GetQuestionTypeInfo(questionType2);

            // The AND is taken over the EnumValue-derived enums, not over BitFlag. For example,
            // values 3 and 5 give 1.
            return info1.QuestionTypeEnum & info2.QuestionTypeEnum;
        }

        #endregion

        #region Public Initializers

        /// <summary>
        /// The arguments come from the attribute usages on the QuestionTypes members.
        /// </summary>
        public QuestionTypeInfo(int enumValue, long bitFlag, string description, bool isSupported)
        {
            _enumValue = enumValue;
            _bitFlag = bitFlag;
            _description = description;
            _isSupported = isSupported;
        }

        #endregion

        #region Public Properties and Utility Methods

        public long BitFlag
        {
            get
            {
                return _bitFlag;
            }
        }

        public int EnumValue
        {
            get
            {
                return _enumValue;
            }
        }

        public QuestionTypes QuestionTypeEnum
        {
            get
            {
                // The cast does not check that the value is a defined member.
                return (QuestionTypes)EnumValue;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        public bool IsSupported
        {
            get
            {
                return _isSupported;
            }
        }

        /// <summary>
        /// Returns Description directly, so it is null when the description is null.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }

        #endregion
    }
}
