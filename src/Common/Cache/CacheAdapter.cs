/*
 * Base for cache adapters. Subclasses hand out ICache views, and SetConfig turns a CacheConfig's
 * properties into the NameValueCollection that the store constructors take, or returns null when
 * there is no config or no properties.
 */
using VALRELIO.Runtime.Config;
using VALRELIO.Runtime.Config.Runtime;
using System.Collections.Specialized;

namespace VALRELIO.Runtime.Common.Cache
{
    public abstract class CacheAdapter : ICacheAdapter
    {
        //需要子类实现的方法
        public abstract VALRELIO.Runtime.Common.Cache.ICache GetInstance(string name = null);

        public NameValueCollection SetConfig(CacheConfig config)
        {
            if ((config != null) && (config.Propertys != null))
            {
                NameValueCollection namevalue = new NameValueCollection();
                //读取配置信息到字典中

                foreach (var _key_value in config.Propertys)
                {
                    namevalue.Add(_key_value.Key, _key_value.Value);
                }
                return namevalue;
            }
            else
            {
                return null;
            }

        }
    }
}
