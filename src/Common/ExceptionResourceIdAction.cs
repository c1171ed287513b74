using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// 定义一个匹配规则的方法
    /// </summary>
    /// <param name="key">错误编号</param>
    /// <param name="cultureInfo">区置</param>
    /// <returns>转化后的错误数据</returns>
    public delegate string ExceptionResourceIdAction(String key, CultureInfo cultureInfo, IDictionary<String, String> metadataCache);
}
