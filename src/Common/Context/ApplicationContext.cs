namespace VALRELIO.Runtime.Common.Context
{
    /// <summary>
    /// 应用数据访问上下文
    /// </summary>
    public class ApplicationContext : DataContextDictionary
    {
    }
}
