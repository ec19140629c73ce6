using SyteVia.Common.Types;

namespace SyteVia.Common.Interfaces
{
    /// <summary>
    /// A clone whose referenced cloneable objects are cloned too.
    /// </summary>
    public interface IDeepCloneable
    {
        object DeepClone();

        object DeepClone(CloneParameters parameters);
    }
}
