using System;
using System.Collections.Generic;
using SyteVia.Common.Interfaces;

namespace SyteVia.Common.Types
{
    /// <summary>
    /// Cloning by serialization needs this attribute. Derived lists must also be marked
    /// serializable, and their items must be serializable too.
    /// </summary>
    [Serializable]
    public abstract class CloneableListBase<ListItemType> : List<ListItemType>, ITalroroCloneable, IDeepCloneable where ListItemType : class
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the CloneableListBase class.
        /// </summary>
        public CloneableListBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the CloneableListBase class.
        /// </summary>
        /// <param name="capacity">Initial capacity of the object collection</param>                
        public CloneableListBase(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CloneableListBase class.
        /// </summary>
        /// <param name="items">Collection of items to copy to this instance</param>
        public CloneableListBase(IEnumerable<ListItemType> items) : base(items)
        {
        }

        /// <summary>
        /// Initializes a new instance of the CloneableListBase class.
        /// </summary>
        /// <param name="clone">The object to perform a copy framework clone on</param>
        /// <param name="deepCopy">Should perform a deep copy of clone while using the copy framework</param>
        /// <see cref="CopyFrom"/>
        /// <see cref="DeepCopyFrom"/>
        /// <see cref="CloneableBase.ResolveDeepClone"/>
        public CloneableListBase(IEnumerable<ListItemType> clone, bool deepCopy)
        {
            // A null source produces an empty list instead of throwing.
            if (clone != null)
            {
                if (deepCopy)
                {
                    DeepCopyFrom(clone);
                }
                else
                {
                    CopyFrom(clone);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the CloneableListBase class.
        /// </summary>
        /// <param name="clone">The object to perform a copy framework clone on</param>
        /// <param name="parameters">Defines provided parameters the method should follow when cloning and copying</param>
        /// <see cref="CopyFrom(IEnumerable&lt;ListItemType&gt;,CloneParameters)"/>
        /// <see cref="DeepCopyFrom(IEnumerable&lt;ListItemType&gt;,CloneParameters)"/>
        /// <see cref="CloneableBase.ResolveDeepClone(object,CloneParameters)"/>
        public CloneableListBase(IEnumerable<ListItemType> clone, CloneParameters parameters)
        {
            if (clone != null)
            {
                // When parameters are null, a plain shallow copy is used, which matches
                // Clone(null).
                if (parameters != null)
                {
                    if (parameters.IsDeepCopy)
                    {
                        DeepCopyFrom(clone, parameters);
                    }
                    else
                    {
                        CopyFrom(clone, parameters);
                    }
                }
                else
                {
                    CopyFrom(clone);
                }
            }
        }

        #endregion

        #region Copy Framework

        /// <summary>
        /// Copies all members of the source object to this object.
        /// </summary>
        /// <param name="o">The source object to base the copy off of.</param>
        public virtual void CopyFrom(IEnumerable<ListItemType> o)
        {
            // A null source is a no-op, so the list is left unchanged.
            if (o == null)
            {
                return;
            }

            // Items are appended after any existing contents rather than replacing them. Calling
            // this on a non-empty list therefore merges the two, and null items and duplicates are
            // kept as they are.
            foreach (ListItemType item in o)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Copies all members of the source object to this object.
        /// </summary>
        /// <param name="o">The source object to base the copy off of.</param>
        /// <param name="parameters">Configures how the copy should be performed.</param>
        /// <see cref="CopyFrom(object)"/>
        public virtual void CopyFrom(IEnumerable<ListItemType> o, CloneParameters parameters)
        {
            if (o == null)
            {
                return;
            }

            foreach (ListItemType item in o)
            {
                // The parameters are not consulted here. Items are appended by reference in source
                // order, the same as the one-argument overload.
                Add(item);
            }
        }

        /// <summary>
        /// Copies all members of the source object to this object.
        /// </summary>
        /// <param name="o">The source object to base the copy off of.</param>
        /// <remarks>Everything cloned that is not value based is automatically cloned with ITalroroCloneable.DeepClone()</remarks>
        /// <see cref="CopyFrom(object)"/>
        public virtual void DeepCopyFrom(IEnumerable<ListItemType> o)
        {
            if (o == null)
            {
                return;
            }

            foreach (ListItemType item in o)
            {
                // Each element is cloned through ResolveDeepClone, so the copy does not share the
                // item objects with the source list. The target list's order matches the source's
                // enumeration order.
                ListItemType itemClone = CloneableBase.ResolveDeepClone<ListItemType>(item);
                Add(itemClone);
            }
        }

        /// <summary>
        /// Copies all members of the source object to this object.
        /// </summary>
        /// <param name="o">The source object to base the copy off of.</param>
        /// <param name="parameters">Configures how the copy should be performed.</param>
        /// <remarks>Everything cloned that is not value based is automatically cloned with ITalroroCloneable.DeepClone()</remarks>
        /// <see cref="CopyFrom(object)"/>
        public virtual void DeepCopyFrom(IEnumerable<ListItemType> o, CloneParameters parameters)
        {
            if (o == null)
            {
                return;
            }

            foreach (ListItemType item in o)
            {
                ListItemType itemClone = CloneableBase.ResolveDeepClone<ListItemType>(item, parameters);
                Add(itemClone);
            }
        }

        /// <summary>
        /// Creates a new object that is a duplicate of the current instance.
        /// </summary>
        /// <returns>A new object that is a duplicate of this instance.</returns>
        public virtual object Clone()
        {
            // The instance is built through the virtual creation hooks, so an override can supply
            // the subclass without changing Clone itself.
            var instance = CloneableCreateInstance(null);
            instance.CopyFrom(this);
            return instance;
        }

        /// <summary>
        /// Creates a new object that is a duplicate of the current instance.
        /// </summary>
        /// <param name="parameters">Configures how the copy should be performed.</param>
        /// <returns>A new object that is a duplicate of this instance.</returns>
        public virtual object Clone(CloneParameters parameters)
        {
            var instance = CloneableCreateInstance(parameters);

            if (parameters != null)
            {
                // Only IsDeepCopy chooses between deep and shallow item copies. The same
                // parameters also decided the created type above.
                if (parameters.IsDeepCopy)
                {
                    instance.DeepCopyFrom(this, parameters);
                }
                else
                {
                    instance.CopyFrom(this, parameters);
                }
            }
            else
            {
                // With null parameters the copy is shallow. Items are shared by reference between
                // this list and the copy.
                instance.CopyFrom(this, parameters);
            }

            return instance;
        }

        /// <summary>
        /// Resolves polymorphic behavior in the isolated GetType call.
        /// </summary>
        /// <returns>The instance to construct.</returns>
        protected virtual CloneableListBase<ListItemType> CloneableCreateInstance(CloneParameters parameters)
        {
            return CloneableCreateInstance(CloneableGetType(parameters), parameters);
        }

        /// <summary>
        /// This goes hand in hand with CloneableGetType.
        /// </summary>
        /// <param name="type">The type to construct an instance of</param>
        /// <returns>The instance of the type.</returns>
        protected virtual CloneableListBase<ListItemType> CloneableCreateInstance(Type type, CloneParameters parameters)
        {
            // Activator.CreateInstance(type, true) needs a parameterless constructor on the
            // resolved type, though it may be non-public. A mapped type that is not a
            // CloneableListBase of the same item type fails the cast with InvalidCastException.
            return (CloneableListBase<ListItemType>)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Resolves the type of this instance for copy operations.
        /// </summary>
        /// <returns>The type of this instance.</returns>
        protected virtual Type CloneableGetType(CloneParameters parameters)
        {
            Type type = GetType();

            // Any missing link (null parameters, mapping switched off, or a null TypeMap) leaves
            // the copy as the same runtime type as this list.
            if (parameters != null)
            {
                if (parameters.IsTypeMapEnabled)
                {
                    if (parameters.TypeMap != null)
                    {
                        // The lookup uses the exact runtime type, so a derived list gets no
                        // substitute from an entry keyed on its base type. Types without an entry
                        // keep their own type.
                        if (parameters.TypeMap.ContainsKey(type))
                        {
                            type = parameters.TypeMap[type];
                        }
                    }
                }
            }

            return type;
        }

        #endregion

        #region DeepClone Framework

        /// <summary>
        /// Creates a new object that is a duplicate of the current instance.
        /// </summary>
        /// <returns>A new object that is a duplicate of this instance.</returns>
        public virtual object DeepClone()
        {
            // DeepClone goes through its own creation hooks, so its target type can be overridden
            // apart from Clone's. By default it resolves the type the same way Clone does.
            var instance = DeepCloneableCreateInstance(null);
            instance.DeepCopyFrom(this);
            return instance;
        }

        /// <summary>
        /// Creates a new object that is a duplicate of the current instance.
        /// </summary>
        /// <param name="parameters">Configures how the copy should be performed.</param>
        /// <returns>A new object that is a duplicate of this instance.</returns>
        public virtual object DeepClone(CloneParameters parameters)
        {
            var instance = DeepCloneableCreateInstance(parameters);
            instance.DeepCopyFrom(this, parameters);
            return instance;
        }

        /// <summary>
        /// Resolves polymorphic behavior in the isolated GetType call.
        /// </summary>
        /// <param name="parameters">Configures how the copy should be performed.</param>
        /// <returns>The instance to construct.</returns>
        protected virtual CloneableListBase<ListItemType> DeepCloneableCreateInstance(CloneParameters parameters)
        {
            return DeepCloneableCreateInstance(DeepCloneableGetType(parameters), parameters);
        }

        /// <summary>
        /// This goes hand in hand with DeepCloneableGetType.
        /// </summary>
        /// <param name="type">The type to construct an instance of</param>
        /// <param name="parameters">Configures how the copy should be performed.</param>
        /// <returns>The instance of the type.</returns>
        protected virtual CloneableListBase<ListItemType> DeepCloneableCreateInstance(Type type, CloneParameters parameters)
        {
            return (CloneableListBase<ListItemType>)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Resolves the type of this instance for DeepClone operations.
        /// </summary>
        /// <param name="parameters">Configures how the copy should be performed.</param>
        /// <returns>The type of this instance.</returns>
        protected virtual Type DeepCloneableGetType(CloneParameters parameters)
        {
            // This reuses the Clone type resolution, so the type map applies to deep clones too
            // unless this is overridden.
            return CloneableGetType(parameters);
        }

        #endregion
    }
}
