namespace VALRELIO.Runtime.Scripts.Expression
{
    /// <summary>
    /// 脚本表达式上下文工厂
    /// </summary>
    public interface IScriptExpressionContextFactory
    {
        /// <summary>
        /// 创建脚本表达式上下文
        /// 作为<see cref="VALRELIO.Runtime.Data.IBusinessEntityRepository"/>和<see cref="VALRELIO.Runtime.Data.IEntityQuerier"/>中的filter表达式进行计算时的环境参数
        /// </summary>
        /// <returns>脚本表达式上下文实例</returns>
        object CreateExpressionContext();
    }
}
