namespace SyteVia.Common
{
    /// <summary>
    /// The kinds of question that QuestionTypeInfo describes.
    /// </summary>
    public enum QuestionTypes
    {
        Unknown = 0
    }
}
