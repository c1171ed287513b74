/*
 * Base for all configuration sections: each reports its section name, and Merge folds another
 * section's settings into this one through an overridable DoMerge that does nothing by default.
 * SectionComparer gives subclasses an equality comparer that does the null and reference checks
 * once, leaving only the value comparison to them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VALRELIO.Runtime.Config
{
    [System.Diagnostics.DebuggerDisplay("{SectionName}")]
    public abstract class VALRELIOConfigurationSection
    {
        /// <summary>
        /// Section在配置中的名称
        /// </summary>
        [XmlIgnore]
        public abstract string SectionName { get; }

        /// <summary>
        /// 合并来自另一个Section中的配置项至当前Section，从而组合成一个新的完整Section
        /// </summary>
        /// <param name="section">提供配置项的Section</param>
        public void Merge(VALRELIOConfigurationSection section)
        {
            if (section == null) return;
            DoMerge(section);
        }

        protected virtual void DoMerge(VALRELIOConfigurationSection section)
        {
        }

        protected abstract class SectionComparer<T>
            : IEqualityComparer<T>
        {
            public abstract int DoGetHashCode(T obj);
            public abstract bool DoEquals(T x, T y);

            #region IEqualityComparer<T> Members

            public int GetHashCode(T obj)
            {
                return DoGetHashCode(obj);
            }

            /// <summary>
            /// Any null argument makes the pair unequal, even when both are null, while the same
            /// reference is equal without calling DoEquals.
            /// </summary>
            public bool Equals(T x, T y)
            {
                if (ReferenceEquals(x, null))
                    return false;

                if (ReferenceEquals(y, null))
                    return false;

                if (ReferenceEquals(x, y))
                    return true;

                return DoEquals(x, y);
            }

            #endregion
        }
    }
}
