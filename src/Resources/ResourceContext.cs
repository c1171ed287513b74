/*
 * Holds the parsed parts of one resource lookup and derives the .resx file name to search for. The
 * culture is resolved lazily on its first read and then kept for the life of the object.
 */
using System.Globalization;
using VALRELIO.Runtime.Common.Context;

namespace VALRELIO.Runtime.Resources
{
    public class ResourceContext
    {
        /// <summary>
        /// 程序集名称
        /// </summary>
        string _assembly;
        /// <summary>
        /// Null or empty means no assembly prefix in the file name and, for the embedded lookup,
        /// the assembly that contains ResourceBundleManager.
        /// </summary>
        public string Assembly
        {
            get { return _assembly; }
            set { _assembly = value; }
        }

        CultureInfo _culture;
        /// <summary>
        /// 区域观
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                // Falls back from the request's client culture to the thread's current culture,
                // and caches the result so that later reads return the same culture even if those
                // sources change.
                if (_culture == null)
                {
                    if (DataContextManager.RequestContext != null)
                        _culture = DataContextManager.RequestContext.ClientCulture;

                    if (_culture == null)
                        _culture = CultureInfo.CurrentCulture;
                }
                return _culture;
            }
            set { _culture = value; }
        }

        /// <summary>
        /// 资源名称
        /// </summary>
        string _resouceName;
        public string ResouceName
        {
            get { return _resouceName; }
            set { _resouceName = value; }
        }

        /// <summary>
        /// 资源ID
        /// </summary>
        string _resouceId;
        public string ResouceId
        {
            get { return _resouceId; }
            set { _resouceId = value; }
        }

        /// <summary>
        /// 资源中的参数
        /// </summary>
        object[] _args;
        /// <summary>
        /// Format arguments; null or empty makes GetString return the value unformatted.
        /// </summary>
        public object[] Args
        {
            get { return _args; }
            set { _args = value; }
        }

        public string GetResuouceFileName()
        {
            string filename = string.Empty;
            var culture = this.Culture;

            // Assembly App, name Msg and culture zh-CN give App.Msg.zh-CN.resx, and without an
            // assembly Msg.zh-CN.resx; the invariant culture has an empty Name, so it gives
            // App.Msg.resx or Msg.resx.
            if (!string.IsNullOrEmpty(_assembly) && !string.IsNullOrEmpty(culture.Name))
                filename = string.Format("{0}.{1}.{2}.resx", _assembly, _resouceName, culture.Name);
            else if (!string.IsNullOrEmpty(_assembly))
                filename = string.Format("{0}.{1}.resx", _assembly, _resouceName);
            else if (!string.IsNullOrEmpty(culture.Name))
                filename = string.Format("{0}.{1}.resx", _resouceName, culture.Name);
            else
                filename = _resouceName + ".resx";
            return filename;
        }
    }
}
