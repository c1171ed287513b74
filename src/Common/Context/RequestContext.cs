/*
 * Typed wrapper over a DataContextDictionary: each property reads or writes the value stored under
 * one of the public key constants, so code using the raw keys and code using the properties see
 * the same data. Construction inside the assembly draws a new request id from DataContextManager.
 * The serialization constructor hands deserialized data to the base class.
 */
using System;
using System.Resources;

using System.Runtime.Serialization;
using System.Xml.Serialization;

using System.Globalization;

namespace VALRELIO.Runtime.Common.Context
{
    /// <summary>
    /// 提供了强类型版本的数据上下文属性赋值方法。
    /// </summary>
    [Serializable]
    public class RequestContext : DataContextDictionary
    {
        /// <summary>
        /// 约定请求编号在数据上下文中的键名称。
        /// </summary>
        public const string REQUEST_ID = "RequestID";

        /// <summary>
        /// 约定请求处理开始时间在数据上下文中的键名称。
        /// </summary>
        public const string PROCESS_START_TIME = "ProcessStartTime";

        /// <summary>
        /// 约定业务服务在数据上下文中的名称。
        /// </summary>
        public const string BIZ_COMPONENT_NAME = "BizComponentName";

        /// <summary>
        /// 约定客户端语言编号在数据上下文中的键名称。
        /// </summary>
        public const string CLIENT_LANG_ID = "ClientLangID";

        internal RequestContext()
        {
            // Every context built here uses up one id from the shared sequence, even if the caller
            // overwrites RequestId afterwards.
            this.SetValue(REQUEST_ID, DataContextManager.GetNewRequestId());
        }

        private RequestContext(RequestContext ctx)
            : base(ctx)
        {
        }

        /// <summary>
        /// 获取或设置请求的未经调整时区前的处理开始时间。
        /// </summary>
        public DateTime ProcessStartTime
        {
            // The unboxing cast expects a DateTime to have been stored first, as
            // DoInitializeRequestContext does.
            get { return (DateTime)this.GetValue(PROCESS_START_TIME); }
            set { this.SetValue(PROCESS_START_TIME, value); }
        }

        /// <summary>
        /// 获取或设置请求编号。
        /// </summary>
        public long RequestId
        {
            
            get { return (long)this.GetValue(REQUEST_ID); }
            // The setter is internal, so only this assembly, for example
            // CreateNewEmptyRequestContext(long), can replace the generated id.
            internal set { this.SetValue(REQUEST_ID, value); }
        }

        /// <summary>
        /// 获取或设置业务服务名称，可以通过解析出来；
        /// </summary>
        public string BizComponentName
        {
            get { return (string)this.GetValue(BIZ_COMPONENT_NAME); }
            set { this.SetValue(BIZ_COMPONENT_NAME, value); }
        }

        /// <summary>
        /// 获取或设置客户端语言编号，0表示未知。
        /// </summary>
        public int ClientLangID
        {
            get
            {
                // A missing value maps to 0, which ClientCulture treats as no culture.
                object value = this.GetValue(CLIENT_LANG_ID);
                if (value != null)
                    return (int)value;
                else
                    return 0;
            }
            set { this.SetValue(CLIENT_LANG_ID, value); }
        }

        /// <summary>
        /// 获取客户端区域文化。
        /// </summary>
        public CultureInfo ClientCulture
        {
            get
            {
                int langId = this.ClientLangID;
                // Zero or negative ids give null. Positive ids go to CultureInfo.GetCultureInfo,
                // which throws for an LCID it does not know.
                if (langId <= 0)
                    return null;
                else
                    return CultureInfo.GetCultureInfo(langId);
            }
        }

        /// <summary>
        /// 克隆请求数据上下文对象。
        /// </summary>
        /// <returns>请求数据上下文对象副本。</returns>
        public new RequestContext Clone()
        {
            // Hides the base Clone so that it returns the typed context; the cast relies on the
            // base copy keeping the runtime type.
            return (RequestContext)base.Clone();
        }

        protected RequestContext(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
