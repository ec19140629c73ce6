using System;
using SyteVia.Common.Types;

namespace SyteVia.Common.Interfaces
{
    /// <summary>
    /// A clone that takes CloneParameters besides the plain ICloneable one.
    /// </summary>
    public interface ITalroroCloneable : ICloneable
    {
        object Clone(CloneParameters parameters);
    }
}
