/*
 * Looks up localized strings and objects by a resource id of the form "group|id". The id is parsed
 * into a ResourceContext, which names a .resx file. The lookup tries the runtime directory and
 * then the web directory, each first under Resource\User and then under Resource\System, and
 * finally falls back to a .resources stream embedded in an assembly. Loaded resource sets are kept
 * in one static Hashtable keyed by full file path or by embedded resource name. A file monitor
 * reloads cached files when they change and evicts them when they are deleted.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.Config;
using System.IO;
using System.Resources;
using System.Globalization;
using System.Reflection;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Resources
{
    /// <summary>
    /// All state is static and shared: the cache table is read without a lock and written only
    /// under a lock on itself, which Hashtable allows for one writer with concurrent readers, so
    /// every insert or removal must take that lock.
    /// </summary>
    public class ResourceBundleManager
    {
        /// <summary>
        /// 内存的多语言资源缓存
        /// </summary>
        private static System.Collections.Hashtable _resourceManagerCaches = new System.Collections.Hashtable(10000);

        /// <summary>
        /// 文件变更监听
        /// </summary>
        static FileMonitor fileMonitor;
        static ResourceBundleManager()
        {
            fileMonitor = new FileMonitor(5 * 1000);
            // Changed files are reloaded into the cache and deleted files are evicted, so edits to
            // a .resx take effect without a restart.
            fileMonitor.FileChanged += new FileListenerChangeHandler(fileMonitor_FileChanged);
            fileMonitor.FileDeleted += new FileListenerChangeHandler(fileMonitor_FileDeleted);


            fileMonitor.Start();

            // The runtime path starts unset, so until SetRuntimeResourcePath is called only the
            // web directory and the embedded resources are searched.
            InitDefaultResourcePath();
        }

        /// <summary>
        /// 初始化缺省资源路径
        /// </summary>
        private static void InitDefaultResourcePath()
        {
            // When AppDirectory is null the web path also stays unset until SetWebResourcePath is
            // called.
            string basePath = VALRELIOConfigurationManager.AppDirectory;
            if (basePath != null)
            {
                _baseWebResourcePath = Path.Combine(basePath, "web");
            }

            _baseRuntimeResourcePath = null;
        }

        /// <summary>
        /// Subfolders joined under each base path, e.g. base C:\app\web gives
        /// C:\app\web\Resource\User.
        /// </summary>
        static string _resouceSystem = @"Resource\System";
        static string _resouceUser = @"Resource\User";

        static string _baseWebResourcePath;
        static string _baseRuntimeResourcePath;

        static IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(ResourceBundleManager));

        /// <summary>
        /// 设置Web资源路径
        /// </summary>
        /// <param name="basePath"></param>
        public static void SetWebResourcePath(string basePath)
        {
            // Replaces the path used by later lookups; files already cached under the old path
            // remain in the cache.
            if (string.IsNullOrEmpty(basePath))
            {
                logger.WriteTraceLog(Common.Logging.LogLevel.Error, "没有设置资源文件根路径");
                throw new ArgumentNullException("basePath Is Null");
            }
            _baseWebResourcePath = basePath;
        }

        /// <summary>
        /// 设置系统资源路径
        /// </summary>
        /// <param name="basePath"></param>
        public static void SetRuntimeResourcePath(string basePath)
        {
            if (string.IsNullOrEmpty(basePath))
            {
                logger.WriteTraceLog(Common.Logging.LogLevel.Error, "没有设置资源文件根路径");
                throw new ArgumentNullException("basePath Is Null");
            }
            _baseRuntimeResourcePath = basePath;
        }

        /// <summary>
        /// Deleted files are only evicted, not re-read, so a later lookup finds them missing and
        /// moves on to the next location.
        /// </summary>
        static void fileMonitor_FileDeleted(object sender, FileListenerEventArgs e)
        {
            var changedFiles = e.FilePathes;
            lock (_resourceManagerCaches)
            {
                foreach (var file in changedFiles)
                {
                    _resourceManagerCaches.Remove(file);
                }
            }
        }

        /// <summary>
        /// Each changed path is removed and re-read if it still exists; a path that no longer
        /// exists stays out of the cache.
        /// </summary>
        static void fileMonitor_FileChanged(object sender, FileListenerEventArgs e)
        {
            var changedFiles = e.FilePathes;
            foreach (var file in changedFiles)
            {
                CacheResouceFile(file, true);
            }
        }

        /// <summary>
        /// Cache entry that pairs a resource set with the key it was loaded under.
        /// </summary>
        class ResouceInfo
        {
            string _resourceFileName;
            public ResourceSet ResourceSet { get; set; }
            public string ResourceFileName
            {
                get { return _resourceFileName; }
                set { _resourceFileName = value; }
            }
        }

        /// <summary>
        /// 读取资源文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static ResouceInfo ReadResouce(string fileName)
        {
            var resouceInfo = new ResouceInfo() { ResourceFileName = fileName };

            // The ResourceSet is built from a ResXResourceReader over the file, so the .resx XML
            // is read directly instead of a compiled .resources stream.
            ResourceSet resourceSet = new ResourceSet(new ResXResourceReader(fileName));
            resouceInfo.ResourceSet = resourceSet;
            return resouceInfo;
        }

        private static string GetResourceFileName(Assembly assembly, string resouceName)
        {
            // Assembly Foo.Bar and name Msgs give Foo.Bar.Msgs, which serves both as the cache key
            // and, with .resources appended, as the manifest resource name.
            return assembly.GetName().Name + "." + resouceName;
        }

        /// <summary>
        /// 生成资源文件路径
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="resouceName"></param>
        /// <returns></returns>
        private static ResouceInfo ReadAssemblyResouce(Assembly assembly, string resouceName)
        {
            ResouceInfo resouceInfo = new ResouceInfo();
            resouceInfo.ResourceFileName = GetResourceFileName(assembly, resouceName);
            // A missing manifest resource yields null, and the caller then caches nothing.
            if (assembly.GetManifestResourceInfo(resouceInfo.ResourceFileName + ".resources") != null)
            {
                resouceInfo.ResourceSet = new ResourceSet(assembly.GetManifestResourceStream(resouceInfo.ResourceFileName + ".resources"));
            }
            else
            {
                resouceInfo = null;
            }
            return resouceInfo;
        }

        private static object GetAssemblyResouceValue(Assembly assembly, string resouceName, string resouceId, CultureInfo culture)
        {
            object resource = null;
            var resourceFileName = GetResourceFileName(assembly, resouceName);
            // An unlocked read serves the common hit, and the read is repeated under the lock so
            // that two threads missing at the same time do not both call Add, which would throw on
            // the duplicate key.
            var resouceInfo = _resourceManagerCaches[resourceFileName] as ResouceInfo;
            if (resouceInfo == null)
            {
                lock (_resourceManagerCaches)
                {
                    resouceInfo = _resourceManagerCaches[resourceFileName] as ResouceInfo;
                    if (resouceInfo == null)
                    {
                        resouceInfo = ReadAssemblyResouce(assembly, resouceName);
                        // Only resources that were found are cached, so a missing one is looked up
                        // in the manifest again on every call.
                        if (resouceInfo != null)
                            _resourceManagerCaches.Add(resouceInfo.ResourceFileName, resouceInfo);
                    }
                }
            }

            if (resouceInfo != null && resouceInfo.ResourceSet != null)
            {
                // Any error while reading the entry is swallowed, and the lookup then reports
                // null, the same as for a missing id.
                try
                {
                    resource = resouceInfo.ResourceSet.GetObject(resouceId);
                }
                catch
                { }
            }
            return resource;
        }

        /// <summary>
        /// 缓存资源文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="isReload"></param>
        private static void CacheResouceFile(string fileName, bool isReload)
        {
            ResouceInfo resouceInfo;
            lock (_resourceManagerCaches)
            {
                // Removal and re-read happen under one lock so no other writer interleaves;
                // without the removal, the Add below would throw on an existing key.
                if (isReload)
                    _resourceManagerCaches.Remove(fileName);

                if (File.Exists(fileName))
                {
                    // The file is registered with the monitor again each time it is loaded.
                    fileMonitor.AddFileToMonitor(fileName);
                    resouceInfo = ReadResouce(fileName);

                    _resourceManagerCaches.Add(fileName, resouceInfo);
                }
            }           
        }

        private static object GetResouceValue(string resxFileName, string resourceId)
        {
            // The file monitor reports full paths, so the cache is keyed the same way.
            resxFileName = Path.GetFullPath(resxFileName);
            object resource = null;
            // Same check-then-lock pattern as GetAssemblyResouceValue; a file that does not exist
            // is not cached, so File.Exists runs again on every lookup of it.
            var resouceInfo = _resourceManagerCaches[resxFileName] as ResouceInfo;
            if (resouceInfo == null)
            {
                lock (_resourceManagerCaches)
                {
                    resouceInfo = _resourceManagerCaches[resxFileName] as ResouceInfo;
                    if (resouceInfo == null && File.Exists(resxFileName))
                    {
                        fileMonitor.AddFileToMonitor(resxFileName);
                        resouceInfo = ReadResouce(resxFileName);

                        _resourceManagerCaches.Add(resxFileName, resouceInfo);
                    }
                }
            }

            if (resouceInfo != null && resouceInfo.ResourceSet != null)
            {
                // Unlike the assembly lookup, errors from GetObject here propagate to the caller.
                resource = resouceInfo.ResourceSet.GetObject(resourceId);
            }

            return resource;
        }

        /// <summary>
        /// 将资源转化为编辑对象
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="culture"></param>
        /// <param name="assembly"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static ResourceContext ConvertToResouceContext(string resourceId, CultureInfo culture, string assembly, object[] args)
        {
            var content = new ResourceContext()
            {
                Args = args,
                Culture = culture,
                Assembly = assembly
            };

            //1.资源Id不能为Null
            if (string.IsNullOrEmpty(resourceId))
            {
                logger.WriteTraceLog(Common.Logging.LogLevel.Error, "资源resourceId为空值");
                throw new ArgumentNullException("resourceId");
            }

            // Splitting into at most two parts keeps any later '|' inside the id: "Msgs|a|b" gives
            // group Msgs and id "a|b".
            var parts = resourceId.Split(new char[] { '|' }, 2);
            //ResouceID必须至少包含一个'|'线
            if (parts.Length < 2)
            {
                logger.WriteTraceLog(Common.Logging.LogLevel.Error, "资源resourceId为不含|线");
                throw new ArgumentException("resourceId");
            }
            content.ResouceId = parts[1];

            var resGroupName = parts[0];
            //2.在资源名称前增加::，表明是程序集中的资源文件
            if (resGroupName.StartsWith("::"))
            {
                // "::Foo.Bar.Msgs" gives assembly Foo.Bar and resource name Msgs, split at the
                // last dot; "::Msgs" gives an empty assembly, which GetObject maps to this class's
                // own assembly.
                var resName = resGroupName.Substring(2);
                if (resName.LastIndexOf(".") != -1)
                {
                    var endIndex = resName.LastIndexOf(".");
                    content.ResouceName = resName.Substring(endIndex + 1);
                    content.Assembly = resName.Substring(0, endIndex);
                }
                else
                {
                    content.ResouceName = resName;
                    content.Assembly = "";
                }
            }
            else//3.在资源程序集中查找，当包括assembly全限定名称时，获取资源文件名
            {
                // Without "::" the group becomes the resource name and the assembly argument is
                // kept as passed.
                content.ResouceName = resGroupName;
            }

            return content;
        }

        public static string GetString(ResourceContext context)
        {
            var objVal = GetObject(context);
            
            if (objVal != null)
            {
                // With args the value is used as a composite format string, e.g. "Hello {0}" with
                // args ["Tom"] gives "Hello Tom"; without args, any braces are returned as they
                // are.
                if (context.Args != null && context.Args.Length > 0)
                    return string.Format(objVal.ToString(), context.Args);
                else
                    return objVal.ToString();
            }
            
            // Null means the id was found in no file and in no assembly.
            return null;
        }

        private static object GetResouceValue(ResourceContext context)
        {
            object resource = null;

            // With runtime path C:\rt, assembly App, name Msg and culture zh-CN, the first file
            // tried is C:\rt\Resource\User\App.Msg.zh-CN.resx.
            var resourceFileName = context.GetResuouceFileName();

            //1.从运行时目录读取资源文件
            if (_baseRuntimeResourcePath != null)
            {
                //1.1优先读取UserResource文件
                resource = GetResouceValue(Path.Combine(_baseRuntimeResourcePath, _resouceUser, resourceFileName), context.ResouceId);
                // User resources win over System ones and the runtime directory wins over the web
                // directory; the first non-null value ends the search.
                if (resource == null)
                {
                    //1.2再读取SystemResource文件
                    resource = GetResouceValue(Path.Combine(_baseRuntimeResourcePath, _resouceSystem, resourceFileName), context.ResouceId);
                }
            }

            //2.从WEB路径目录读取资源文件
            if (resource == null && _baseWebResourcePath != null)
            {
                //2.1优先读取UserResource文件
                resource = GetResouceValue(Path.Combine(_baseWebResourcePath, _resouceUser, resourceFileName), context.ResouceId);
                if (resource == null)
                {
                    //2.2再读取SystemResource文件
                    resource = GetResouceValue(Path.Combine(_baseWebResourcePath, _resouceSystem, resourceFileName), context.ResouceId);
                }
            }

            return resource;
        }

        private static object GetObject(ResourceContext context)
        {
            //1.资源Id不能为Null
            if (context == null)
            {
                logger.WriteTraceLog(Common.Logging.LogLevel.Error, "资源参数context为空");
                throw new ArgumentNullException("resouceContext");
            }

            //2.ResourceName不能为空
            if (string.IsNullOrEmpty(context.ResouceName))
            {
                logger.WriteTraceLog(Common.Logging.LogLevel.Error, "资源参数context.ResouceName为空");
                throw new ArgumentNullException("resouceContext.ResouceName");
            }

            object resource = null;
            //1.查找外部指定的资源文件，
            resource = GetResouceValue(context);
            // Files on disk take precedence over embedded resources, so a .resx placed in a
            // resource directory overrides the compiled value.
            if(resource == null)
            {
                //2.再查找程序集中的资源：指定了程序集时在该程序集中，否则在本程序集中
                var assembly = string.IsNullOrEmpty(context.Assembly) ? typeof(ResourceBundleManager).Assembly : RuntimeResolver.TryGetAssembly(new AssemblyName(context.Assembly));
                // When no assembly is resolved, the result stays null.
                if (assembly != null)
                {
                    resource = GetAssemblyResouceValue(assembly, context.ResouceName, context.ResouceId, context.Culture);
                }
            }

            return resource;
        }

        public static string GetString(string resourceId, object[] args)
        {
            // Passes an empty assembly, so unless the id names one with "::", file names carry no
            // assembly prefix and the embedded lookup uses this class's own assembly.
            return GetString(string.Empty, resourceId, args);
        }

        public static string GetString(string resourceId)
        {
            // The cast selects the object[] overload; a bare null would be ambiguous between the
            // object[] and CultureInfo overloads.
            return GetString(resourceId, (object[])null);
        }

        public static string GetString(string assembly, string resourceId, object[] args)
        {
            return GetString(resourceId, null, assembly, args);
        }

        public static string GetString(string resourceId, CultureInfo culture)
        {
            // A null culture is resolved later by ResourceContext.Culture, from the request
            // context or else the current culture.
            return GetString(resourceId, culture, null, null);
        }
        public static string GetString(string resourceId, CultureInfo culture, object[] args)
        {
            return GetString(resourceId, culture, null, args);
        }

        public static string GetString(string resourceId, CultureInfo culture, string assembly)
        {
            return GetString(resourceId, culture, assembly, null);
        }

        public static string GetString(string resourceId, CultureInfo culture, string assembly, object[] args)
        {
            var resouceContext = ConvertToResouceContext(resourceId, culture, assembly, args);
            return GetString(resouceContext);
        }
    }
}
