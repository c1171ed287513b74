/*
 * Holds named values in a SortedList, so names come back in sorted order, and treats a string
 * array as a path through nested DataContextDictionary instances stored as values. Reads along a
 * path stop with null at the first missing level, while writes and GetDictionary create the
 * missing levels as they go. Both rely on the private static GetDictionary walk. Clone makes a
 * deep copy by a BinaryFormatter round trip through GetObjectData and the serialization
 * constructor, so every stored value must be serializable.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace VALRELIO.Runtime.Common.Context
{
	/// <summary> Class DataContextDictionary </summary>
    [Serializable]
	public class DataContextDictionary : ICloneable, ISerializable
	{
		/// <summary>
		/// Always a SortedList, because every constructor builds or restores one. SortedList throws
		/// ArgumentNullException on a null key, so a null name throws in Contains, SetValue and
		/// Remove, and in GetValue once the table holds anything.
		/// </summary>
		private IDictionary _data;

		/// <summary> Constructor </summary>
		public DataContextDictionary()
		{
			_data = new SortedList();
		}

		/// <summary>
		/// Shallow copy: keys and values are added by reference into a new SortedList sized to the
		/// source count. Nested dictionaries are therefore shared with ctx; use Clone for an
		/// independent copy.
		/// </summary>
		protected DataContextDictionary(DataContextDictionary ctx)
		{
			SortedList data = new SortedList(ctx.Count);
			foreach (DictionaryEntry entry in ctx._data)
			{
				data.Add(entry.Key, entry.Value);
			}
			_data = data;
		}

		/// <summary> Method GetDataNames </summary>
		public string[] GetDataNames()
		{
			// Copy Keys to array
			string[] result = new string[_data.Count];
			// CopyTo into a string array works because every public setter takes string names; the
			// array follows the sorted key order.
			_data.Keys.CopyTo(result, 0);
			return result;
		}

		/// <summary> Property Count </summary>
		public int Count
		{
			get
			{
				return _data.Count;
			}
		}

		/// <summary> Property IsEmpty </summary>
		public bool IsEmpty
		{
			get { return _data.Count == 0; }
		}

		/// <summary> Method Contains </summary>
		public bool Contains(string key)
		{
			return _data.Contains(key);
		}

		/// <summary>
        /// 数据索引器。查询层次时性能比较差。
		/// </summary>
		public object this[params string[] keys]
		{
			// For example, this["a","b"] reads "b" inside the dictionary stored under "a", and
			// assigning to it creates "a" first if it is missing.
			get { return GetValue(keys); }
			set { SetValue(keys, value); }
		}

        /// <summary>
        /// 按照名字为 key 的字典表。当表不存在时创建。
        /// </summary>
        /// <param name="key">名字。</param>
        public DataContextDictionary GetDictionary(string key)
        {
            // A missing or null entry is replaced by a new empty dictionary; a stored value of any
            // other type makes the cast below throw InvalidCastException.
            object val = GetValue(key);
            if (val == null)
            {
                val = new DataContextDictionary();
                SetValue(key, val);
            }
            return (DataContextDictionary)val;
        }

        /// <summary>
        /// 获取指定结构的字典层次。
        /// </summary>
        /// <param name="key">层次结构。</param>
        public DataContextDictionary GetDictionary(string[] key)
        {
            if (key.Length == 1)
                return this.GetDictionary(key[0]);
            // Passing the full length as the bound walks every name, so all levels, the last one
            // included, are created if missing; for {"a","b"} the result is the dictionary under
            // "b" inside "a".
            return GetDictionary(this, key, key.Length, true);
        }

        /// <summary>
        /// 获取指定名字的值。
        /// </summary>
        /// <param name="key">名字。</param>
        public Object GetValue(string key)
        {
            // The SortedList indexer already yields null for an absent key, so this only skips the
            // lookup; it also returns null for a null key while the table is empty.
            if (IsEmpty)
                return null;
            return _data[key];
        }

		/// <summary>
        /// 获取指定层次结构的值。
		/// </summary>
        /// <param name="key">指定的层次结构。</param>
		public object GetValue(string[] key)
		{
			// A null or empty path reads as null instead of throwing.
			if (key == null || key.Length == 0)
				return null;
			if (key.Length == 1)
				return GetValue(key[0]);
			return GetValue(this, key);
		}

        /// <summary>
        /// 获取指定字典指定层次结构的值。
        /// </summary>
        /// <param name="dictinary">指定的字典</param>
        /// <param name="key">指定字典的层次结构。</param>
        internal static object GetValue(DataContextDictionary dictinary, string[] key)
        {
            // Walks every name but the last without creating anything. For {"a","b","c"} the bound
            // is 2, so it descends through "a" and "b" and reads "c", returning null if either
            // level is missing.
            int upbound = key.Length - 1;
            DataContextDictionary dict = GetDictionary(dictinary, key, upbound, false);
            if (dict == null)
                return null;
            return dict.GetValue(key[upbound]);
        }

		/// <summary> Method SetValue</summary>
		public void SetValue(string key, object value)
		{
			_data[key] = value;
		}

        /// <summary>
        /// 设置指定名称的值。
        /// </summary>
        /// <param name="key">名字。</param>
        /// <param name="value">需要设置的值。</param>
        public void SetValue(string[] key, object value)
		{
			if (key.Length == 1)
				_data[key[0]] = value;
			// Creates every missing level before the last name, so SetValue({"x","y"}, v) leaves a
			// new dictionary under "x" holding "y".
			SetValue(this, key, value);
		}

        /// <summary>
        /// 设置字典里指定层次结构的值。
        /// </summary>
        /// <param name="dictinary">指定的字典</param>
        /// <param name="key">指定字典的层次结构。</param>
        /// <param name="value">要设置的值</param>
		internal static void SetValue(DataContextDictionary dictinary, string[] key, object value)
		{
			// An empty path gives a bound of -1, so key[upbound] throws IndexOutOfRangeException.
			int upbound = key.Length - 1;
			DataContextDictionary dict = GetDictionary(dictinary, key, upbound, true);
			dict.SetValue(key[upbound], value);
		}

        /// <summary>
        /// Descends from dictinary through key[0] to key[upbound-1] and returns the dictionary
        /// reached; with a bound of 0 it returns dictinary itself. Missing levels are created and
        /// stored when createNewIfNotExist is true; otherwise the walk stops and null is returned.
        /// A non-dictionary value on the path makes the cast throw InvalidCastException.
        /// </summary>
        private static DataContextDictionary GetDictionary(DataContextDictionary dictinary, string[] key,
                                                           int upbound, Boolean createNewIfNotExist)
		{
            IDictionary dict = dictinary._data;
			for (int i = 0; i < upbound; i++)
			{
                dictinary = (DataContextDictionary)dict[key[i]];
                if (dictinary == null)
				{
					if (createNewIfNotExist)
					{
                        dictinary = new DataContextDictionary();
                        dict[key[i]] = dictinary;
					}
					else
					{
						dict = null;
						break;
					}
				}
                // Moves the lookup table down one level for the next name.
                dict = dictinary._data;
			}
            return dictinary;
		}

        /// <summary>
        /// 移除指定名称的值。
        /// </summary>
        /// <param name="key">名字。</param>
        public Object Remove(string key)
		{
			// Read before removing so the old value can be returned; an absent name yields null,
			// and SortedList.Remove leaves the table unchanged.
			Object result = _data[key];
			_data.Remove(key);
			return result;
		}

        /// <summary>
        /// 复制该"访问上下文的状态"
        /// </summary>
        /// <returns>"访问上下文的状态"副本。</returns>
        public DataContextDictionary Clone()
        {
            return this.InternalClone();
        }

        #region ICloneable Members

        /// <summary>
        /// 复制该"访问上下文的状态"。
        /// </summary>
        /// <returns>"访问上下文的状态"副本。</returns>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion

        #region 内部实现
        /// <summary>
        /// 该方法由Clone()方法调用。克隆方法为深度克隆，即如果属性项是引用类型那么该引用也将是另一个新的实例引用。
        /// </summary>
        protected DataContextDictionary InternalClone()
        {
            // Serialize goes through GetObjectData and Deserialize through the protected
            // serialization constructor of the runtime type, so nested dictionaries and stored
            // values are rebuilt as new instances. A value that is not serializable makes
            // Serialize throw SerializationException.
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, this);
            stream.Position = 0L;
            return formatter.Deserialize(stream) as DataContextDictionary;
        }
        #endregion

		#region ISerializable Members

		protected DataContextDictionary(SerializationInfo info, StreamingContext ctx)
		{
			// Restored under the same "Data" name that GetObjectData writes; the two names must
			// stay in step.
			_data = (SortedList)info.GetValue("Data", typeof(SortedList));
		}

		/// <summary> Method GetObjectData </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext ctx)
		{
			info.AddValue("Data", _data);
		}

		#endregion
	}
}
