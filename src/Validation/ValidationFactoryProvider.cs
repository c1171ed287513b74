using System;
using VALRELIO.Runtime.Validation.Reflection;
using System.Reflection;

namespace VALRELIO.Runtime.Validation
{
    /// <summary>
    /// This interface declares a class that can be replaced with the default validator factory provider.
    /// Allows extensibliity point for future components, how ever, all methods should throw <see cref="NotSupportedException"/> per default.
    /// 
    /// </summary>
    public interface IValidataionFactoryProvider
    {
        /// <summary>
        /// 决定工厂能否创建类型为<paramref name="type"/> 的校验器的方法
        /// </summary>
        /// <param name="type">校验对象的类型.</param>
        /// <returns>能否创建类型为<paramref name="type"/> 的校验器</returns>
        bool CanCreateValidator(Type type);
        /// <summary>
        /// Overload for metadata-described types that have no CLR Type; implementations answer each
        /// overload separately.
        /// </summary>
        bool CanCreateValidator(IType type);
        /// <summary>
        /// How the name is resolved to a type is left to the implementation; an unknown name is not
        /// covered by this contract.
        /// </summary>
        bool CanCreateValidator(String typeName);

        /// <summary>
        /// 根据给定的类型创建校验器
        /// </summary>
        /// <param name="type">校验对象的类型.</param>
        /// <returns>校验器实例</returns>
        Validator CreateValidator(Type type);

        /// <summary>
        /// Creates a <see cref="Validator"/> based on the given type.
        /// </summary>
        /// <param name="type">The type of object to create the validator for.</param>
        /// <returns>The new validator.</returns>
        Validator CreateValidator(IType type);

        /// <summary>
        /// Creates a <see cref="Validator"/> for the given target type.
        /// </summary>
        /// <typeparam name="T">The type of object to create the <see cref="Validator"/> for.</typeparam>
        /// <returns>
        /// A Validator that can be used to validate objects of type.
        /// </returns>
        Validator<T> CreateValidator<T>();

        /// <summary>
        /// Creates a <see cref="Validator"/> based on the given type.
        /// </summary>
        /// <param name="typeName">The name of the type of object to create the validator for.</param>
        /// <returns>The new validator.</returns>
        Validator CreateValidator(String typeName);

        /// <summary>
        /// Creates a <see cref="Validator"/> based on the given type, including only the elements that match the given ruleset.
        /// </summary>
        /// <param name="type">The type of object to create the validator for.</param>
        /// <param name="ruleset">Ruleset to filter validation elements with.</param>
        /// <returns>The new validator.</returns>
        Validator CreateValidator(Type type, String ruleset);

        /// <summary>
        /// Creates a <see cref="Validator"/> based on the given type, including only the elements that match the given ruleset.
        /// </summary>
        /// <param name="type">The type of object to create the validator for.</param>
        /// <param name="ruleset">Ruleset to filter validation elements with.</param>
        /// <returns>The new validator.</returns>
        Validator CreateValidator(IType type, String ruleset);


        /// <summary>
        /// Creates a validator based on the given type, include only the elements specified by the ruleset.
        /// </summary>
        /// <typeparam name="T">Type of object to validate.</typeparam>
        /// <param name="ruleset">The name of the ruleset. If null or empty, the default ruleset will be used.</param>
        /// <returns>The new validator.</returns>
        Validator<T> CreateValidator<T>(String ruleset);

        /// <summary>
        /// Creates a <see cref="Validator"/> based on the given type.
        /// </summary>
        /// <param name="typeName">The name of the type of object to create the validator for.</param>
        /// <param name="ruleset">Ruleset to filter validation elements with.</param>
        /// <returns>The new validator.</returns>
        Validator CreateValidator(String typeName, String ruleset);
    }

    /// <summary>
    /// 可校验元素定义
    /// </summary>
    public interface IValidatedElement
    {
        /// <summary>
        /// 可校验描述集合
        /// </summary>
        System.Collections.Generic.IEnumerable<IValidatorDescriptor> GetValidatorDescriptors();
        
        /// <summary>
        /// 校验组合类型
        /// <seealso cref="VALRELIO.Runtime.Validation.CompositionType"/>
        /// </summary>
        CompositionType CompositionType { get; }

        /// <summary>
        /// 校验组合的提示信息模板
        /// </summary>
        String CompositionMessageTemplate { get; }

        /// <summary>
        /// 校验组合标识
        /// </summary>
        String CompositionTag { get; }

        /// <summary>
        /// 校验时是否忽略校验结果为空的数据
        /// </summary>
        bool IgnoreNulls { get; }

        /// <summary>
        /// 忽略校验结果为空的数据的提示信息模板
        /// </summary>
        String IgnoreNullsMessageTemplate { get; }

        /// <summary>
        /// 忽略校验结果为空的数据的标识
        /// </summary>
        String IgnoreNullsTag { get; }

        /// <summary>
        /// 校验对象元素的成员元数据
        /// </summary>
        IMember Member { get; }

        /// <summary>
        /// 校验对象自身元数据
        /// </summary>
        IType TargetType { get; }
    }

    /// <summary>
    /// 可校验类型元素定义
    /// </summary>
    public interface IValidatedType:IValidatedElement
    {
        /// <summary>
        /// Each property is its own IValidatedElement, carrying its own composition, null handling
        /// and tags.
        /// </summary>
        System.Collections.Generic.IEnumerable<IValidatedElement> GetValidatedProperties();

        /// <summary>
        /// Fields are returned separately from properties, so a builder must walk both to cover a
        /// type.
        /// </summary>
        System.Collections.Generic.IEnumerable<IValidatedElement> GetValidatedFields();

        /// <summary>
        /// Self-validation methods are plain MethodInfo values, not wrapped in IMember like
        /// properties and fields.
        /// </summary>
        System.Collections.Generic.IEnumerable<MethodInfo> GetSelfValidationMethods();
    }


    /// <summary>
    /// 校验结果主键的存储元数据集合接口
    /// </summary>
    public interface IValidationResultKeyCreator
    {
        /// <summary>
        /// Builds the ValidationURI under which a result is stored, from the value, its member, the
        /// owning target and its type.
        /// </summary>
        ValidationURI CreateKey(Object value, Reflection.IMember member, object target, IType type);
        /// <summary>
        /// Same key, but the caller supplies the member name to use instead of taking it from
        /// member.
        /// </summary>
        ValidationURI CreateKey(Object value, Reflection.IMember member, object target, IType type,String memberName);

        /// <summary>
        /// Joins two key path segments; the separator is chosen by the implementation, so keys from
        /// different creators may not match.
        /// </summary>
        string Combine(string path1, string path2);
    }

    /// <summary>
    /// 验证器描述器
    /// </summary>
    public interface IValidatorDescriptor
    {
        /// <summary>
        /// targetType and ownerType are passed separately so a member's validator knows both its
        /// own type and the declaring type; the builder decides how member values are read.
        /// </summary>
        VALRELIO.Runtime.Validation.Validator CreateValidator(IType targetType, IType ownerType, MemberValueAccessBuilder memberValueAccessBuilder);
    }

    /// <summary>
    /// 验证结果类型
    /// </summary>
    public enum ResultType
    {
        /// <summary>
        /// 校验错误
        /// </summary>
        Error = 0,
        /// <summary>
        /// 校验告警
        /// </summary>
        Warning = 1
    }

    /// <summary>
    /// 过滤器定义
    /// </summary>
    public enum TagFilter
    {
        /// <summary>
        /// 包含
        /// </summary>
        Include = 0,
        /// <summary>
        /// 忽略
        /// </summary>
        Ignore = 1
    }
}
