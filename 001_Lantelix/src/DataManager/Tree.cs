/*
 * A generic multi-level tree in which each node carries a Value and is itself a list of child
 * nodes of the derived type T. BasicTree closes the self-reference so that Tree<C, BasicTree<C>>
 * can be used directly.
 */
using System;
using System.Collections.Generic;

namespace Lantelix.DataManager
{
    /// <summary>
    /// Arbre de plusieurs niveaux
    /// </summary>
    /// <typeparam name="C">Type Content</typeparam>
    /// <typeparam name="T">Type Inherited</typeparam>
    public class Tree<C, T> : List<T> 
        where T : Tree<C, T>, new()
    {
        public virtual C Value { get; set; }

        /// <summary>
        /// Retourne true dans le contenu est vide
        /// </summary>
        public virtual bool isHeap { get { return this.Count == 0; } }

        public Tree() { }

        public Tree(C value) : this() { this.Value = value; }

        public virtual T this[C index]
        {
            get
            {
                foreach (T item in this)
                {
                    // Linear search by Equals, which also matches null values; a value that no
                    // child holds throws ArgumentOutOfRangeException instead of returning null.
                    if (Equals(item.Value, index)) { return item; }
                }
                throw new ArgumentOutOfRangeException("Index inexistant");
            }
        }

        public virtual bool Contain(C content)
        {
            foreach (T item in this)
            {
                if (Equals(item.Value, content)) { return true; }
            }
            return false;
        }

        public virtual void Add(C content)
        {
            // A value already present among the children is ignored, so sibling values stay
            // distinct; calling Add("a") twice leaves one child. new T() is why T needs the new()
            // constraint.
            if (!Contain(content))
            {
                T item = new T();
                item.Value = content;
                base.Add(item);
            }
        }
    }

    /// <summary>
    /// Arbre simple de plusieurs niveaux
    /// </summary>
    public class BasicTree<C> : Tree<C, BasicTree<C>> 
    {
        public BasicTree() : base() { }
    }
}
