using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using SyteVia.Common.Interfaces;

namespace SyteVia.Common.Types
{
    /// <summary>
    /// Serves as a base class for implementing the <br />
    /// translation functions in objects which are <br />
    /// cloneable. <br />
    /// </summary>
    [XmlInclude(typeof(IdentifiableBase))]
    public abstract class CloneableBase : IDeepCloneable, ITalroroCloneable
    {
        #region Static Members

        /// <summary>
        /// Gets the xsd schema definition of this object.<br />
        /// </summary>
        /// <param name="xs">XmlSchemaSet defining the structure of this and other objects.</param>
        public static XmlQualifiedName CloneableBaseSchema(XmlSchemaSet xs)
        {
            return null;
        }

        /// <summary>
        /// Attempts to resolve the correct type of cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <returns>The clone object.</returns>
        public static object ResolveClone(object o)
        {
            while (true)
            {
                return ResolveClone<object>(o);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <param name="returnOriginalNonCloneable">if set to <c>true</c> [return original non cloneable].</param>
        /// <returns>The clone object.</returns>
        public static object ResolveClone(object o, bool returnOriginalNonCloneable)
        {
            while (true)
            {
                return ResolveClone<object>(o, returnOriginalNonCloneable);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The clone object.</returns>
        public static object ResolveClone(object o, CloneParameters parameters)
        {
            while (true)
            {
                return ResolveClone<object>(o, parameters);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="returnOriginalNonCloneable">if set to <c>true</c> [return original non cloneable].</param>
        /// <returns>The clone object.</returns>
        public static object ResolveClone(object o, CloneParameters parameters, bool returnOriginalNonCloneable)
        {
            while (true)
            {
                return ResolveClone<object>(o, parameters, returnOriginalNonCloneable);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <returns>The clone object.</returns>
        public static T ResolveClone<T>(T o)
            where T : class
        {
            while (true)
            {
                return ResolveClone<T>(o, true);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <param name="returnOriginalNonCloneable">if set to <c>true</c> [return original non cloneable].</param>
        /// <returns>The clone object.</returns>
        public static T ResolveClone<T>(T o, bool returnOriginalNonCloneable)
            where T : class
        {
            while (true)
            {
                // A fresh CloneParameters is used, so this overload never applies a type map that
                // a caller set up elsewhere.
                CloneParameters parameters = new CloneParameters();
                return ResolveClone<T>(o, parameters, returnOriginalNonCloneable);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The clone object.</returns>
        public static T ResolveClone<T>(T o, CloneParameters parameters)
            where T : class
        {
            while (true)
            {
                return ResolveClone<T>(o, parameters, true);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="returnOriginalNonCloneable">if set to <c>true</c> [return original non cloneable].</param>
        /// <returns>The clone object.</returns>
        public static T ResolveClone<T>(T o, CloneParameters parameters, bool returnOriginalNonCloneable)
            where T : class
        {
            // A null input returns null no matter what returnOriginalNonCloneable says, so callers
            // never get an exception for a missing value.
            if (!ReferenceEquals(o, null))
            {
                // ITalroroCloneable is checked before ICloneable so that the parameters (deep-copy
                // flag, type map) reach objects that understand them. A type implementing both
                // never has its parameterless Clone used here.
                if (o is ITalroroCloneable)
                {
                    return (T)((ITalroroCloneable)o).Clone(parameters);
                }
                else if (o is ICloneable)
                {
                    // Plain ICloneable has no way to take parameters, so any type map or deep-copy
                    // request is not passed on for these objects.
                    return (T)((ICloneable)o).Clone();
                }
                else if (returnOriginalNonCloneable)
                {
                    // Without a clone contract, the same reference is handed back and is shared
                    // between the source and the copy.
                    return o;
                }
            }
            // Reached for null input, and for non-cloneable input when returnOriginalNonCloneable
            // is false; both cases give null.
            return null;
        }

        /// <summary>
        /// Attempts to resolve the correct type of deep cloning for each item.
        /// </summary>
        /// <param name="o">The value.</param>
        /// <returns>The deep copy object.</returns>
        public static object ResolveDeepClone(object o)
        {
            while (true)
            {
                return ResolveDeepClone<object>(o);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of deep cloning for each item.
        /// </summary>
        /// <param name="o">The value.</param>
        /// <param name="returnOriginalNonCloneable">if set to <c>true</c> [return original non cloneable].</param>
        /// <returns>The deep copy object.</returns>
        public static object ResolveDeepClone(object o, bool returnOriginalNonCloneable)
        {
            while (true)
            {
                return ResolveDeepClone<object>(o, returnOriginalNonCloneable);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of deep cloning for each item.
        /// </summary>
        /// <param name="o">The value.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The deep copy object.</returns>
        public static object ResolveDeepClone(object o, CloneParameters parameters)
        {
            while (true)
            {
                return ResolveDeepClone<object>(o, parameters);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of deep cloning for each item.
        /// </summary>
        /// <param name="o">The value.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="returnOriginalNonCloneable">if set to <c>true</c> [return original non cloneable].</param>
        /// <returns>The deep copy object.</returns>
        public static object ResolveDeepClone(object o, CloneParameters parameters, bool returnOriginalNonCloneable)
        {
            while (true)
            {
                return ResolveDeepClone<object>(o, parameters, returnOriginalNonCloneable);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of deep cloning for each item.
        /// </summary>
        /// <param name="o">The value.</param>
        /// <returns>The deep copy object.</returns>
        public static T ResolveDeepClone<T>(T o)
            where T : class
        {
            while (true)
            {
                return ResolveDeepClone<T>(o, true);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of deep cloning for each item.
        /// </summary>
        /// <param name="o">The value.</param>
        /// <param name="returnOriginalNonCloneable">if set to <c>true</c> [return original non cloneable].</param>
        /// <returns>The deep copy object.</returns>
        public static T ResolveDeepClone<T>(T o, bool returnOriginalNonCloneable)
            where T : class
        {
            while (true)
            {
                // A new parameters object is built for each call, so setting IsDeepCopy here
                // cannot change an instance the caller holds.
                CloneParameters parameters = new CloneParameters();
                parameters.IsDeepCopy = true;
                return ResolveDeepClone<T>(o, parameters, returnOriginalNonCloneable);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of deep cloning for each item.
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The clone object.</returns>
        public static T ResolveDeepClone<T>(T o, CloneParameters parameters)
            where T : class
        {
            while (true)
            {
                return ResolveDeepClone<T>(o, parameters, true);
            }
        }

        /// <summary>
        /// Attempts to resolve the correct type of deep cloning <br />
        /// for each item. <br />
        /// </summary>
        /// <param name="o">The value to clone.</param>
        /// <param name="parameters">Additional parameters to control the cloning proccess.</param>
        /// <returns>The deep copy object.</returns>
        public static T ResolveDeepClone<T>(T o, CloneParameters parameters, bool returnOriginalNonCloneable)
            where T : class
        {
            // As with shallow resolution, null input gives null before any parameter is touched.
            if (!ReferenceEquals(o, null))
            {
                // The caller's parameters object is changed in place. After this call IsDeepCopy
                // stays true on it, and that carries into any later call that reuses the same
                // instance.
                if (parameters != null)
                {
                    parameters.IsDeepCopy = true;
                }

                // The order is IDeepCloneable, then ITalroroCloneable, then ICloneable, most
                // capable first. The fallbacks give whatever depth those contracts give, which can
                // be shallower than requested.
                if (o is IDeepCloneable)
                {
                    return (T)((IDeepCloneable)o).DeepClone(parameters);
                }
                else if (o is ITalroroCloneable)
                {
                    // This receives the parameters with IsDeepCopy already set, so a
                    // CloneableBase-derived target takes the DeepCopyFrom path inside
                    // CloneDefault.
                    return (T)((ITalroroCloneable)o).Clone(parameters);
                }
                else if (o is ICloneable)
                {
                    return (T)((ICloneable)o).Clone();
                }
                else if (returnOriginalNonCloneable)
                {
                    return o;
                }
            }

            return null;
        }


        /// <summary>
        /// Clones the items in the specified items list and resolves clones for cloneable items.
        /// </summary>
        /// <param name="items">The items to clone.</param>
        /// <returns>The cloned items.</returns>
        public static List<T> ResolveListClone<T>(IEnumerable<T> items)
           where T : class
        {
            return ListUtility.CloneList(items);
        }

        /// <summary>
        /// Performs a deep clone of the items in the specified items list and resolves the deep clones for deepcloneable items. <br />
        /// </summary>
        /// <param name="items">The items to clone.</param>
        /// <returns>The cloned items.</returns>
        public static List<T> ResolveListDeepClone<T>(IEnumerable<T> items)
            where T : class
        {
            while (true)
            {
                return ResolveListDeepClone<T>(items, true);
            }
        }

        /// <summary>
        /// Performs a deep clone of the items in the specified items list and resolves the deep clones for deepcloneable items. <br />
        /// </summary>
        /// <param name="items">The items to clone.</param>
        /// <returns>The cloned items.</returns>
        public static List<T> ResolveListDeepClone<T>(IEnumerable<T> items, bool returnOriginalNonCloneable)
            where T : class
        {
            // A null sequence gives null, while an empty sequence gives an empty list; callers can
            // tell the two apart.
            if (items != null)
            {
                List<T> tmpList = new List<T>();

                foreach (T item in items)
                {
                    // Each element goes through the two-argument overload, which makes its own
                    // deep-copy parameters. No type map reaches list elements.
                    T newItem = ResolveDeepClone<T>(item, returnOriginalNonCloneable);
                    // Elements that resolve to null are left out rather than kept as null entries.
                    // The result can be shorter than the input: for example 3 items with one null,
                    // or with one non-cloneable item while returnOriginalNonCloneable is false,
                    // give 2.
                    if (!ReferenceEquals(newItem, null))
                    {
                        tmpList.Add(newItem);
                    }
                }

                return tmpList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Clones the items in the specified items list and resolves clones for cloneable items.
        /// </summary>
        /// <param name="items">The items to clone.</param>
        /// <returns>The cloned items.</returns>
        public static T[] ResolveArrayClone<T>(IEnumerable<T> items)
            where T : class
        {
            return ListUtility.CloneArray(items);
        }

        /// <summary>
        /// Performs a deep clone of the items in the specified items list and resolves the deep clones for deepcloneable items. <br />
        /// </summary>
        /// <param name="items">The items to clone.</param>
        /// <returns>The cloned items.</returns>
        public static T[] ResolveArrayDeepClone<T>(IEnumerable<T> items)
             where T : class
        {
            while (true)
            {
                return ResolveArrayDeepClone<T>(items, true);
            }
        }

        /// <summary>
        /// Performs a deep clone of the items in the specified items list and resolves the deep clones for deepcloneable items. <br />
        /// </summary>
        /// <param name="items">The items to clone.</param>
        /// <returns>The cloned items.</returns>
        public static T[] ResolveArrayDeepClone<T>(IEnumerable<T> items, bool returnOriginalNonCloneable)
            where T : class
        {
            // Built on the list version, so arrays follow the same rules for dropping nulls and
            // for null input.
            List<T> tmp = ResolveListDeepClone(items, returnOriginalNonCloneable);

            if (tmp == null)
            {
                return null;
            }

            return tmp.ToArray();

        }
        #endregion Static Members

        /// <summary>
        /// Initializes a new instance of CloneableBase.
        /// </summary>
        public CloneableBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of CloneableBase to the values found in the passed instance.
        /// </summary>
        /// <param name="clone"></param>
        public CloneableBase(ICloneable clone) : this (clone, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of CloneableBase to the values found in the passed instance.
        /// </summary>
        /// <param name="clone"></param>
        /// <param name="deepCopy"></param>
        public CloneableBase(ICloneable clone, bool deepCopy)
        {
            // A null source leaves the new instance in its default state instead of throwing.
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
        /// Initializes a new instance of the CloneableBase class.
        /// </summary>
        /// <param name="clone">The clone to copy values from to this instance.</param>
        /// <param name="parameters">The parameters to use during the copy process.</param>
        public CloneableBase(ICloneable clone, CloneParameters parameters)
        {
            // Without parameters this falls back to a shallow copy. A deep copy is only taken when
            // parameters are given and IsDeepCopy is set.
            if (clone != null)
            {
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

        /// <summary>
        /// Initializes a new instance of CloneableBase to the values found in the passed instance.
        /// </summary>
        /// <param name="o"></param>
        public virtual void CopyFrom(ICloneable o)
        {
            // The flag is checked once without the lock as a cheap early exit, then again inside
            // the lock. Only the second check decides whether work is done.
            if (!this.copyFromInProgress)
            {
                // The lock is a per-instance object, so copies into different targets do not wait
                // on each other.
                lock (this.Lock)
                {
                    if (!this.copyFromInProgress)
                    {
                        try
                        {
                            this.copyFromInProgress = true;
                            // CopyFrom(o) and CopyFrom(o, parameters) call each other. Each sets
                            // its own in-progress flag first, so when the call comes back to an
                            // overload whose flag is set, that overload returns at once and the
                            // round trip ends. Derived overrides of either overload run inside
                            // this guard.
                            this.CopyFrom(o, null);
                        }
                        finally
                        {
                            // The flag is cleared in finally so an exception thrown during the
                            // copy does not leave the instance unable to copy again.
                            this.copyFromInProgress = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies an ICloneable instance to this.
        /// </summary>
        /// <param name="o">The instance to copy.</param>
        /// <param name="parameters">Additional parameters to control the clone process.</param>
        public virtual void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            // This is the same double-checked guard with its own flag. The two flags must stay
            // separate, because one shared flag would stop the call to the other overload before
            // it could run.
            if (!this.copyFromWithParametersInProgress)
            {
                lock (this.Lock)
                {
                    if (!this.copyFromWithParametersInProgress)
                    {
                        try
                        {
                            this.copyFromWithParametersInProgress = true;
                            // The parameters are not passed on here. Overrides that need the type
                            // map or the deep-copy flag must take them at this level.
                            this.CopyFrom(o);
                        }
                        finally
                        {
                            this.copyFromWithParametersInProgress = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies an essentially shallow copy of the passed instance into this instance, <br />
        /// whereby those references which are instances of IDeepCloneable are deep copied. <br />
        /// All other IRevertable references are cloned only. <br />
        /// </summary>
        /// <param name="o">The o.</param>
        public virtual void DeepCopyFrom(ICloneable o)
        {
            // At base level a deep copy is the same as CopyFrom. Deep behaviour exists only where
            // a derived type overrides this method.
            this.CopyFrom(o);
        }

        /// <summary>
        /// Copies an essentially shallow copy of the passed instance into this instance, <br />
        /// whereby those references which are instances of IDeepCloneable are deep copied. <br />
        /// All other IRevertable references are cloned only. <br />
        /// </summary>
        /// <param name="o">The o.</param>
        public virtual void DeepCopyFrom(ICloneable o, CloneParameters parameters)
        {
            this.CopyFrom(o, parameters);
        }

        #region ICloneable Members
        /// <summary>
        /// Supports cloning, which creates a new instance of a class with the same value as an existing instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public virtual object Clone()
        {
            // The target is made with null parameters, so no type map is applied and the copy has
            // the runtime type of this instance.
            CloneableBase tmp = this.CloneableCreateInstance(null);

            // The copy is driven from the new instance, with this instance as the source, so the
            // target type's CopyFrom override decides which fields are taken.
            tmp.CopyFrom(this);

            return tmp;
        }

        /// <summary>
        /// Supports cloning, which creates a new instance of a class with the same value as an existing instance.
        /// </summary>
        /// <param name="parameters">Additional parameters to control the clone process.</param>
        /// <returns>A new object that is a copy of this instance</returns>
        public virtual object Clone(CloneParameters parameters)
        {
            return CloneDefault(parameters);
        }

        /// <summary>
        /// Clones the default.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected object CloneDefault(CloneParameters parameters)
        {
            object o = null;
            try
            {
                // The target type can differ from this instance's type when a type map is enabled.
                // Any override of CopyFrom on that target must accept this instance as its source.
                CloneableBase c = this.CloneableCreateInstance(parameters);

                // Null parameters mean a shallow copy.
                if (parameters != null && parameters.IsDeepCopy)
                {
                    c.DeepCopyFrom(this, parameters);
                }
                else
                {
                    c.CopyFrom(this, parameters);
                }

                o = c;
            }
            catch (Exception)
            {
                throw;
            }
            return o;
        }

        /// <summary>
        /// Creates an instance of the desired proper type that will be the target of a clone operation.
        /// </summary>
        /// <param name="parameters">The clone parameters.</param>
        /// <returns>The instance to be the target of the clone.</returns>
        protected virtual CloneableBase CloneableCreateInstance(CloneParameters parameters)
        {
            // The type is resolved first, so that subclasses can override either the type choice
            // or the construction separately.
            return this.CloneableCreateInstance(this.CloneableGetType(parameters), parameters);
        }

        /// <summary>
        /// Creates the instance of the clone.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        protected virtual CloneableBase CloneableCreateInstance(Type type, CloneParameters parameters)
        {
            object[] parms = this.CloneableCreateInstanceGetConstructorArguments(type, parameters);

            // A null argument array means the type's parameterless constructor is used.
            if (parms != null)
            {
                // The arguments must match a public constructor of the resolved type, which can be
                // the mapped type rather than this one.
                return (CloneableBase)Activator.CreateInstance(type, parms);
            }
            else
            {
                // The true flag lets Activator use a non-public parameterless constructor, so
                // cloneable types can keep that constructor hidden from callers. A type with no
                // parameterless constructor makes this throw.
                return (CloneableBase)Activator.CreateInstance(type, true);
            }
        }

        /// <summary>
        /// Gets the constructor arguments for an instance of a specific type to be created from a clone operation.
        /// </summary>
        /// <param name="type">The type of cloneable instance.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The parameters to be used on the constructor, or null if a default constructor should be used.</returns>
        protected virtual object[] CloneableCreateInstanceGetConstructorArguments(Type type, CloneParameters parameters)
        {
            // The base does nothing, and returns null.
            return null;
        }

        /// <summary>
        /// Resolves the type of an object clone.
        /// </summary>
        /// <param name="parameters">The clone parameters.</param>
        /// <returns>The type of the instance that will be the target of the clone operation.</returns>
        protected virtual Type CloneableGetType(CloneParameters parameters)
        {
            // The runtime type of this instance is the starting point, so a derived instance maps
            // from its own type and not from the declared base.
            return this.CloneableGetType(parameters, this.GetType());
        }

        /// <summary>
        /// Resolves the type of an object clone.
        /// </summary>
        /// <param name="parameters">The clone parameters.</param>
        /// <param name="startingType">The starting type of the instance.</param>
        /// <returns>The type of the instance that will be the target of the clone operation.</returns>
        protected virtual Type CloneableGetType(CloneParameters parameters, Type startingType)
        {
            // Only one mapping step is made. If A maps to B and B maps to C, an A is cloned as B,
            // not C.
            Type t = startingType;

            if (parameters != null)
            {
                // Both IsTypeMapEnabled and a non-null TypeMap are required. Otherwise the
                // starting type is returned unchanged.
                if (parameters.IsTypeMapEnabled)
                {
                    if (parameters.TypeMap != null)
                    {
                        // Only exact type keys match. A key for a base class does not apply to its
                        // subclasses.
                        if (parameters.TypeMap.ContainsKey(t))
                        {
                            // The mapped type is cast to CloneableBase on construction, so mapping
                            // to any type outside this hierarchy fails with an
                            // InvalidCastException at creation.
                            t = parameters.TypeMap[t];
                        }
                    }
                }
            }

            return t;
        }

        #endregion

        #region IDeepCloneable Members
        /// <summary>
        /// Supports cloning, which creates a new instance of a class with the same value as an existing instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public virtual object DeepClone()
        {
            // Null parameters here mean no type map. With null parameters the deep copy runs
            // through DeepCopyFrom, which at base level is the shallow copy.
            CloneableBase tmp = this.DeepCloneableCreateInstance(null);

            tmp.DeepCopyFrom(this);

            return tmp;
        }

        /// <summary>
        /// Supports cloning, which creates a new instance of a class with the same value as an existing instance.
        /// </summary>
        /// <param name="parameters">Additional parameters to control the clone process.</param>
        /// <returns>A new object that is a copy of this instance.</returns>
        public virtual object DeepClone(CloneParameters parameters)
        {
            // The parameters are passed unchanged to both creation and copy. The deep-copy path is
            // chosen by calling DeepCopyFrom, whatever IsDeepCopy says.
            CloneableBase tmp = this.DeepCloneableCreateInstance(parameters);

            tmp.DeepCopyFrom(this, parameters);

            return tmp;
        }

        /// <summary>
        /// Creates an instance of the desired proper type that will be the target of a deep copy operation.
        /// </summary>
        /// <param name="parameters">The clone parameters.</param>
        /// <returns>The instance to be the target of the deep clone.</returns>
        protected virtual CloneableBase DeepCloneableCreateInstance(CloneParameters parameters)
        {
            return this.DeepCloneableCreateInstance(this.DeepCloneableGetType(parameters), parameters);
        }

        /// <summary>
        /// Creates an instance of the desired proper type that will be the target of a deep copy operation.
        /// </summary>
        /// <param name="parameters">The clone parameters.</param>
        /// <returns>The instance to be the target of the deep clone.</returns>
        protected virtual CloneableBase DeepCloneableCreateInstance(Type type, CloneParameters parameters)
        {
            object[] parms = this.DeepCloneableCreateInstanceGetConstructorArguments(type, parameters);

            if (parms != null)
            {
                return (CloneableBase)Activator.CreateInstance(type, parms);
            }
            else
            {
                return (CloneableBase)Activator.CreateInstance(type, true);
            }
        }

        /// <summary>
        /// Resolves the type of an object deep clone.
        /// </summary>
        /// <param name="parameters">The clone parameters.</param>
        /// <returns>The type of the instance that will be the target of the deep clone operation.</returns>
        protected virtual Type DeepCloneableGetType(CloneParameters parameters)
        {
            // By default deep clones resolve types exactly as shallow clones do. An override is
            // needed for them to differ.
            return this.CloneableGetType(parameters);
        }

        /// <summary>
        /// Gets the constructor arguments for an instance of a specific type to be created from a deep clone operation.
        /// </summary>
        /// <param name="type">The type of object to make an instance of.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The parameters to be used on the constructor, or null if a default constructor should be used.</returns>
        protected virtual object[] DeepCloneableCreateInstanceGetConstructorArguments(Type type, CloneParameters parameters)
        {
            // The base does nothing, and returns null.
            return null;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Each instance has its own lock object and flags, so the re-entry guard is per target and
        /// does not span instances.
        /// </summary>
        private object Lock = new object();
        private bool copyFromInProgress;
        private bool copyFromWithParametersInProgress;
        #endregion
    }
}
