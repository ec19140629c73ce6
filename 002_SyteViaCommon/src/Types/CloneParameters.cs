using System;
using System.Collections.Generic;

namespace SyteVia.Common.Types
{
    /// <summary>
    /// Options that steer a clone: a deep copy, and a map from a source type to the type of its
    /// clone that applies only while IsTypeMapEnabled is set.
    /// </summary>
    public class CloneParameters
    {
        #region Properties

        public bool IsDeepCopy { get; set; }

        public bool IsTypeMapEnabled { get; set; }

        public Dictionary<Type, Type> TypeMap { get; set; }

        #endregion
    }
}
