/*
 * Base for configuration sections that are lists of items. It owns a List<T> created in the
 * constructor, lets items be appended, and enumerates them in insertion order through both the
 * generic and non-generic interfaces. InnerList hands out the live list, so changes made through
 * it show up in enumeration.
 */
using System.Collections;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Config
{
    [System.Diagnostics.DebuggerDisplay("{SectionName}")]
    public abstract class VALRELIOConfigurationListSection<T> : VALRELIOConfigurationSection, IEnumerable<T>
    {
        private IList<T> _innerList;

        public IList<T> InnerList
        {
            get { return _innerList; }
        }

        public VALRELIOConfigurationListSection()
        {
            _innerList = new List<T>();
        }

        public void Add(T item)
        {
            _innerList.Add(item);
        }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return this._innerList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._innerList.GetEnumerator();
        }

        #endregion
    }
}
