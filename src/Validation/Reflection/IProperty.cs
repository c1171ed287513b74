namespace VALRELIO.Runtime.Validation.Reflection
{
    /// <summary>
    /// 属性的反射信息
    /// </summary>
    public interface IProperty : IMember
    {
    }

    /// <summary>
    /// 字段的反射信息
    /// </summary>
    public interface IField : IMember
    {
    }
}
