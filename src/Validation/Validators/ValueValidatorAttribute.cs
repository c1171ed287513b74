using System;

namespace VALRELIO.Runtime.Validation.Validators
{
    /// <summary>
    /// 校验特性的基类
    /// </summary>
    public abstract class BaseValidationAttribute : Attribute
    {
        /// <summary>
        /// 初始化<see cref="BaseValidationAttribute"/>实例
        /// </summary>
        protected BaseValidationAttribute()
        {
        }
    }

    /// <summary>
    /// 描述如何创建值校验器的特性
    /// </summary>
    public abstract class ValueValidatorAttribute : BaseValidationAttribute
    {
        /// <summary>
        /// 是否对校验结果取反
        /// </summary>
        public bool Negated { get; set; }

        /// <summary>
        /// 创建校验器
        /// </summary>
        /// <param name="targetType">校验对象的类型</param>
        public Validator CreateValidator(Type targetType)
        {
            return DoCreateValidator(targetType);
        }

        /// <summary>
        /// 由子类创建校验器
        /// </summary>
        protected abstract Validator DoCreateValidator(Type targetType);
    }
}
