using System;
using System.Configuration;

namespace SyteVia.Common.Configuration
{
    /// <summary>
    /// Base class to implement strong typed ConfigurationElementCollection.
    /// </summary>
    /// <typeparam name="T">Type of the collection element.</typeparam>
    public abstract class ConfigurationElementCollection<T> : System.Configuration.ConfigurationElementCollection
        where T : ConfigurationElement
    {
        
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationElementCollection&lt;T&gt;"/> class.
        /// </summary>
        protected ConfigurationElementCollection()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationElementCollection&lt;T&gt;"/> class with the specified comparer.
        /// </summary>
        /// <param name="comparer">The comparer.</param>
        protected ConfigurationElementCollection(System.Collections.IComparer comparer)
            : base(comparer)
        {
        }
        #endregion
        
        #region Indexer
        /// <summary>
        /// Gets/sets element in the specified name index.
        /// </summary>
        /// <value>The T element.</value>
        /// <exception cref="System.IndexOutOfRangeException"/>
        new public T this[string name]
        {
            // Typed access by element name; subclasses define the key through GetElementKey.
            get
            {
                // The cast relies on every stored element being a T; BaseGet returns null for an
                // unknown name, and the cast passes that null through.
                return (T)BaseGet(name);
            }
            set
            {
                // Replaces the element of that name, or adds it when there is none.
                BaseRemove(name);
                BaseAdd(value);
            }
        }
        #endregion
        
        #region Public methods
        /// <summary>
        /// Adds the specified settings element.
        /// </summary>
        /// <param name="settings">The element.</param>
        public void Add(T settings)
        {
            // Goes through the base add path, so the derived key from GetElementKey decides
            // duplicates and the collection's add behaviour applies.
            base.BaseAdd(settings);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            base.BaseClear();
        }

        /// <summary>
        /// Removes the element with the specified name.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        public void Remove(string name)
        {
            base.BaseRemove(name);
        }

        /// <summary>
        /// Removes the specified element.
        /// </summary>
        /// <param name="settings">The element.</param>
        public void Remove(T settings)
        {
            // The element's key is computed by the concrete subclass, so removing by element only
            // works if that key matches the one used when it was added.
            base.BaseRemove(GetElementKey(settings));
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        /// <param name="index">The index of the element.</param>
        public void RemoveAt(int index)
        {
            // Index must be within zero to Count minus one.
            base.BaseRemoveAt(index);
        }

        /// <summary>
        /// Returns the index of the specified element.
        /// </summary>
        /// <param name="settings">The element to find index of.</param>
        /// <returns>The index for the specified element.</returns>
        public int IndexOf(T settings)
        {
            // Returns minus one when the element is not in the collection.
            return base.BaseIndexOf(settings);
        }
        #endregion
        
        #region Protected methods
        /// <summary>
        /// Adds a configuration element to the configuration element collection.
        /// </summary>
        /// <param name="index">The index location at which to add the specified <see cref="T:System.Configuration.ConfigurationElement"/> to the <see cref="T:System.Configuration.ConfigurationElementCollection"/>.</param>
        /// <param name="element">The <see cref="T:System.Configuration.ConfigurationElement"/> to add.</param>
        protected override void BaseAdd(int index, ConfigurationElement element)
        {
            // Kept as a plain pass-through so subclasses can override positional adds in one
            // place.
            base.BaseAdd(index, element);
        }
        #endregion
    }
}
