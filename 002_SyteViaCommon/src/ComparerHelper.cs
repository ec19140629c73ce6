/*
 * Pre-checks that settle the null and same-reference cases of an equality or ordering test. They
 * return null when both values must still be compared by the caller. Nullness is decided by
 * SafeValue.IsNull, and a null orders before any non-null value.
 */
namespace SyteVia.Common
{
    public static class ComparerHelper
    {
        /// <summary>
        /// Returns null, not false, for two non-null distinct references, so the caller goes on to
        /// compare contents.
        /// </summary>
        public static bool? Equals<T>(T a, T b)
        {
            if (SafeValue.IsNull(a) && SafeValue.IsNull(b))
            {
                return true;
            }

            if (SafeValue.IsNull(a))
            {
                return false;
            }

            if (SafeValue.IsNull(b))
            {
                return false;
            }

            if (ReferenceEquals(a, b))
            {
                return true;
            }

            return null;
        }

        /// <summary>
        /// Gives -1 for (null, x) and 1 for (x, null). Gives null when neither side is null and
        /// they are not the same reference.
        /// </summary>
        public static int? Compare<T>(T a, T b)
        {
            if (SafeValue.IsNull(a) && SafeValue.IsNull(b))
            {
                return 0;
            }

            if (SafeValue.IsNull(a))
            {
                return -1;
            }

            if (SafeValue.IsNull(b))
            {
                return 1;
            }

            if (ReferenceEquals(a, b))
            {
                return 0;
            }

            return null;
        }
    }
}
