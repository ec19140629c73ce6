/*
 * Three-way comparison outcome whose values follow the sign convention -1, 0, 1.
 */
namespace SyteVia.Common
{
    public enum ComparisonResult
    {
        LessThan = -1,
        EqualTo = 0,
        GreaterThan = 1
    }
}
