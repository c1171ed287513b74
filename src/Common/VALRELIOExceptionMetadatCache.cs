using System.Collections.Generic;
using System.Globalization;
using System;

namespace VALRELIO.Runtime.Common
{
	/// <summary>
	/// 存放异常信息的元数据类。较快性能的元数据的查询，多用于报错信息的引用。
	/// </summary>
	 public class VALRELIOExceptionMetadatCache
	{
		/// <summary>
		/// A static dictionary shared by all threads, so a concurrent one. AddMetadata overwrites an
		/// existing key.
		/// </summary>
		private static IDictionary<string, String> _metadataCache = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        private static ExceptionResourceIdAction _action = null;

		/// <summary>
		/// 获取异常信息。如果缓冲区没有需要的异常信息则通过action进行读取。
		/// </summary>
		/// <param name="key"></param>
		/// <param name="cultureInfo"></param>
		/// <returns></returns>
		public static String GetMessage(string key, CultureInfo cultureInfo)
		{
			// With no action set by Init there is no message. Lookups and filling of the cache are
			// left to the action.
			if (_action == null)
				return null;
			return _action(key, cultureInfo, _metadataCache );
		}

		public static void Init(ExceptionResourceIdAction action)
		{
			_action = action;
		}

	    public static void AddMetadata(string resourceKey, string value)
	    {
	        _metadataCache[resourceKey] = value;
	    }
	}
}
