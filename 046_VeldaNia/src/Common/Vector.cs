using System;
using System.Collections;
using System.Collections.Generic;

namespace VeldaNia.Common
{
    /// <summary>
    /// Growable array, written to XML as a count followed by one item element per entry.
    /// </summary>
    public class Vector<T> : IEnumerable<T> where T : ICloneable, new()
    {
        private readonly List<T> _items = new List<T>();

        public Vector()
        {
        }

        /// <summary>
        /// Starts with size new items.
        /// </summary>
        public Vector( int size )
        {
            for( int i = 0; i < size; i++ )
            {
                _items.Add( new T() );
            }
        }

        /// <summary>
        /// Deep copy: every item is cloned.
        /// </summary>
        public Vector( Vector<T> other )
        {
            foreach( var item in other._items )
            {
                _items.Add( (T)item.Clone() );
            }
        }

        public int Length { get { return _items.Count; } }

        public T this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public void Add( T item )
        {
            _items.Add( item );
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
