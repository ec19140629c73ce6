/*
 * An abstract generic dictionary that can copy itself shallowly or deeply into a new instance of
 * its own runtime type, or of a mapped type. Constructors and the Clone and DeepClone methods all
 * fill the target through CopyFrom or DeepCopyFrom. These add each entry with Add. Deep copies
 * pass every value through CloneableBase.ResolveDeepClone, while keys are always reused as they
 * are. The type of the new instance is chosen by CloneableGetType, which DeepCloneableGetType also
 * uses, so overriding that one method changes the target type for both kinds of clone.
 */
using System;
using System.Collections.Generic;
using SyteVia.Common.Interfaces;


namespace SyteVia.Common.Types
{
    /// <summary>
    /// ValueType is limited to reference types so that values can be handed to
    /// CloneableBase.ResolveDeepClone and shared by reference in shallow copies.
    /// </summary>
    [Serializable]
    public abstract class CloneableDictionaryBase<KeyType, ValueType>
        : Dictionary<KeyType, ValueType>, ITalroroCloneable, IDeepCloneable
        where ValueType : class
    {
        #region Constructors

        public CloneableDictionaryBase()
        {
        }

        public CloneableDictionaryBase(int capacity)
            : base(capacity)
        {
        }

        public CloneableDictionaryBase(IEqualityComparer<KeyType> comparer)
            : base(comparer)
        {
        }

        public CloneableDictionaryBase(int capacity, IEqualityComparer<KeyType> comparer)
            : base(capacity, comparer)
        {
        }

        public CloneableDictionaryBase(IDictionary<KeyType, ValueType> items)
            : base(items)
        {
        }

        public CloneableDictionaryBase(IDictionary<KeyType, ValueType> items, IEqualityComparer<KeyType> comparer)
            : base(items, comparer)
        {
        }

        /// <summary>
        /// This constructor uses the default key comparer, not the source's. If it treats two
        /// source keys as equal, Add throws during the copy. A null source leaves the dictionary
        /// empty.
        /// </summary>
        public CloneableDictionaryBase(IDictionary<KeyType, ValueType> clone, bool deepCopy)
        {
            if (clone == null) return;
            if (deepCopy)
            {
                DeepCopyFrom(clone);                
            }
            else
            {
                CopyFrom(clone);
            }
        }

        public CloneableDictionaryBase(IDictionary<KeyType, ValueType> clone, bool deepCopy, IEqualityComparer<KeyType> comparer)
            : base(comparer)
        {
            if (clone == null) return;
            if (deepCopy)
            {
                DeepCopyFrom(clone);
            }
            else
            {
                CopyFrom(clone);
            }
        }

        /// <summary>
        /// A null parameters object means a plain shallow copy, the same as passing deepCopy false
        /// to the constructor above.
        /// </summary>
        public CloneableDictionaryBase(IDictionary<KeyType, ValueType> clone, CloneParameters parameters)
        {
            if (clone == null) return;
            if (parameters == null)
            {
                CopyFrom(clone);                
            }
            else if (parameters.IsDeepCopy)
            {
                DeepCopyFrom(clone, parameters);                
            }
            else
            {
                CopyFrom(clone, parameters);
            }
        }

        public CloneableDictionaryBase(IDictionary<KeyType, ValueType> clone, CloneParameters parameters, IEqualityComparer<KeyType> comparer)
            : base(comparer)
        {
            if (clone == null) return;
            if (parameters == null)
            {
                CopyFrom(clone);
            }
            else if (parameters.IsDeepCopy)
            {
                DeepCopyFrom(clone, parameters);
            }
            else
            {
                CopyFrom(clone, parameters);
            }
        }

        #endregion

        #region Members

        #region Shallow Copy

        /// <summary>
        /// Values are added by reference, so the copy and the source share the same value objects.
        /// Any key already present in this dictionary makes Add throw.
        /// </summary>
        public virtual void CopyFrom(IDictionary<KeyType, ValueType> o)
        {
            if (o == null) return;
            foreach (var item in o)
            {
                Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Adds each pair by reference exactly like the overload without parameters; the parameters
        /// argument is not consulted here.
        /// </summary>
        public virtual void CopyFrom(IDictionary<KeyType, ValueType> o, CloneParameters parameters)
        {
            if (o == null) return;
            foreach (var item in o)
            {
                Add(item.Key, item.Value);
            }
        }

        #endregion

        #region Deep Copy

        /// <summary>
        /// Keys are added as is, and only the values are cloned through
        /// CloneableBase.ResolveDeepClone.
        /// </summary>
        public virtual void DeepCopyFrom(IDictionary<KeyType, ValueType> o)
        {
            if (o == null) return;
            foreach (var item in o)
            {                
                var value = CloneableBase.ResolveDeepClone(item.Value);
                Add(item.Key, value);
            }
        }

        public virtual void DeepCopyFrom(IDictionary<KeyType, ValueType> o, CloneParameters parameters)
        {
            if (o == null) return;
            foreach (var item in o)
            {
                var value = CloneableBase.ResolveDeepClone(item.Value, parameters);
                Add(item.Key, value);
            }
        }

        #endregion

        #region CloningMethods

        /// <summary>
        /// Builds an empty instance through the parameterless constructor and shallow-copies into
        /// it. The new instance uses the default comparer unless the derived type's parameterless
        /// constructor supplies another.
        /// </summary>
        public virtual object Clone()
        {
            var o = CloneableCreateInstance(null);            
            o.CopyFrom(this);
            return o;
        }

        /// <summary>
        /// The copy is deep only when parameters is given and IsDeepCopy is set. Otherwise,
        /// including when parameters is null, the entries are shared by reference.
        /// </summary>
        public virtual object Clone(CloneParameters parameters)
        {
            var o = CloneableCreateInstance(parameters);
            if (parameters != null && parameters.IsDeepCopy)
            {
                o.DeepCopyFrom(this, parameters);
            }
            else
            {
                o.CopyFrom(this, parameters);
            }
            return o;
        }

        protected virtual CloneableDictionaryBase<KeyType, ValueType> CloneableCreateInstance(CloneParameters parameters)
        {
            return CloneableCreateInstance(CloneableGetType(parameters), parameters);
        }

        protected virtual CloneableDictionaryBase<KeyType, ValueType> CloneableCreateInstance(Type type, CloneParameters parameters)
        {
            // Passing true lets Activator use a non-public parameterless constructor. A type
            // without any parameterless constructor, or one that does not derive from this class,
            // makes this call throw.
            return (CloneableDictionaryBase<KeyType, ValueType>)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// A mapped type replaces the runtime type only when the map is enabled, present and has an
        /// entry for it. For example, a map from type A to type B makes a clone of an A become a B.
        /// </summary>
        protected virtual Type CloneableGetType(CloneParameters parameters)
        {
            var type = GetType();
            if (parameters == null)
                return type;

            if (parameters.IsTypeMapEnabled
                && parameters.TypeMap != null
                && parameters.TypeMap.ContainsKey(type))
            {
                type = parameters.TypeMap[type];
            }
            return type;
        }

        #endregion

        #region DeepCloningMethods

        public virtual object DeepClone()
        {
            var o = DeepCloneableCreateInstance(null) as CloneableDictionaryBase<KeyType, ValueType>;
            o.DeepCopyFrom(this);
            return o;
        }

        /// <summary>
        /// This always deep-copies, whatever the parameters say about IsDeepCopy; they are still
        /// used to choose the type and are passed on to each value's clone.
        /// </summary>
        public virtual object DeepClone(CloneParameters parameters)
        {
            var o = DeepCloneableCreateInstance(parameters) as CloneableDictionaryBase<KeyType, ValueType>;
            o.DeepCopyFrom(this, parameters);
            return o;
        }

        protected virtual CloneableDictionaryBase<KeyType, ValueType> DeepCloneableCreateInstance(CloneParameters parameters)
        {
            return DeepCloneableCreateInstance(DeepCloneableGetType(parameters), parameters);
        }

        protected virtual CloneableDictionaryBase<KeyType, ValueType> DeepCloneableCreateInstance(Type type, CloneParameters parameters)
        {
            return (CloneableDictionaryBase<KeyType, ValueType>)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Delegates to CloneableGetType, so deep and shallow clones resolve to the same target
        /// type unless this method is overridden.
        /// </summary>
        protected virtual Type DeepCloneableGetType(CloneParameters parameters)
        {
            return CloneableGetType(parameters);
        }

        #endregion

        #endregion
    }
}
