using System;

namespace VALRELIO.Runtime.Validation.Reflection
{
    /// <summary>
    /// 获取对象成员的反射信息的接口定义
    /// </summary>
    /// <preliminary>This class is preliminary for encapsulating ReflectionHelper. Do NOT use!!!</preliminary>
    public interface IMember
    {
        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Gets the native type.
        /// </summary>
        Object Native { get; }

        /// <summary>
        /// Gets the declaring type of the member implementing this interface.
        /// </summary>
        IType DeclaringType { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        Boolean IsValid { get; }
    }

    /// <summary>
    /// 获取对象自身反射信息的接口定义
    /// </summary>
    /// <preliminary>This interface is preliminary for encapsulating ReflectionHelper. Do NOT use!!!</preliminary>
    public interface IType : IMember
    {
        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        String FullName { get; }

        /// <summary>
        /// returns the property with the given name. if throwIfInvalid is true it throws an exception otherwise returns an invalid property.
        /// </summary>
        IProperty GetProperty(String propertyName, Boolean throwIfInvalid);

        /// <summary>
        /// returns the properties of the type.
        /// </summary>
        IProperty[] GetProperties();
        
        /// <summary>
        /// Gets the field.
        /// </summary>
        IField GetField(String fieldName, Boolean throwIfInvalid);

        /// <summary>
        /// Tests an object against this type without needing a CLR Type, so metadata-described
        /// types can answer it; the result for a null argument is left to the implementation.
        /// </summary>
        Boolean IsInstanceOf(Object o);
    }
}

namespace VALRELIO.Runtime.Validation.Validators
{
    #region   predefined type
    /// <summary>
    /// Describes supported comparison operators.
    /// This also helps with indexing all the event types related to comparison validation.
    /// </summary>
    public enum ComparisonOperator
    {
        /// <summary>
        /// Equality
        /// </summary>
        Equal = 0,

        /// <summary>
        /// Inequality
        /// </summary>
        NotEqual = 1,

        /// <summary>
        /// Greater than
        /// </summary>
        GreaterThan = 2,

        /// <summary>
        /// Greater than or equal to
        /// </summary>
        GreaterThanEqual = 3,

        /// <summary>
        /// Less than
        /// </summary>
        LessThan = 4,

        /// <summary>
        /// Less than or equal to
        /// </summary>
        LessThanEqual = 5
    }

    /// <summary>
    /// Enumeration used by the validators to determine what a parts of a string must fulfill.
    /// </summary>
    public enum ContainsCharacters
    {
        /// <summary>
        /// An element, which must contain at least one of the validation criteria.
        /// </summary>
        Any = 0,

        /// <summary>
        /// An element, which must contain all of the validation criteria.
        /// </summary>
        All = 1,
    }

    /// <summary>
    /// Defines the unit of measure for date time comparisons.
    /// </summary>
    public enum DateTimeUnit
    {
        /// <summary>
        /// unit is not specified - do not ignore any of the date fields
        /// </summary>
        None,

        /// <summary>
        /// Second unit, ignore rest of date fields
        /// </summary>
        Second,

        /// <summary>
        /// Minute unit, ignore seconds and milli-seconds
        /// </summary>
        Minute,

        /// <summary>
        /// Hour unit, ignore minutes, seconds, and milli-seconds
        /// </summary>
        Hour,

        /// <summary>
        /// Day unit where hour, minutes, seconds, and milli-seconds are ignored
        /// </summary>
        Day,

        /// <summary>
        /// Month unit, ignore rest of fields starting with day
        /// </summary>
        Month,

        /// <summary>
        /// Year, ignore all fields starting with day
        /// </summary>
        Year
    }

    /// <summary>
    /// Enumeration used by the <see cref="RangeValidator"/> to determine what the boundaries mean in the verification process.
    /// </summary>
    public enum RangeBoundaryType
    {
        /// <summary>
        /// The boundary item will be ignored: the interval will be open-ended.
        /// </summary>
        Ignore = 0,

        /// <summary>
        /// The boundary element is included in the range: the interval will be closed on the included side.
        /// </summary>
        Inclusive = 1,

        /// <summary>
        /// The boundary element is excluded from the range: the interval will be open on the excluded side.
        /// </summary>
        Exclusive = 2,
    }
    #endregion
}
