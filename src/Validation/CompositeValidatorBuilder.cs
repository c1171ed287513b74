using System.Linq;
using VALRELIO.Runtime.Validation.Validators;

namespace VALRELIO.Runtime.Validation
{
    /// <summary>
    /// 按可校验元素的描述和组合方式创建校验器
    /// </summary>
    public class CompositeValidatorBuilder
    {
        private readonly IValidatedElement _validatedElement;

        /// <summary>
        /// 初始化<see cref="CompositeValidatorBuilder"/>实例
        /// </summary>
        /// <param name="validatedElement">可校验元素</param>
        public CompositeValidatorBuilder(IValidatedElement validatedElement)
        {
            _validatedElement = validatedElement;
        }

        /// <summary>
        /// 获取校验器
        /// </summary>
        public Validator GetValidator()
        {
            return DoGetValidator();
        }

        /// <summary>
        /// Each descriptor makes one validator for the element's type and its member's declaring
        /// type; they are combined by the element's CompositionType.
        /// </summary>
        protected virtual Validator DoGetValidator()
        {
            var element = _validatedElement;
            var ownerType = element.Member != null ? element.Member.DeclaringType : null;
            var validators = element.GetValidatorDescriptors()
                .Select(d => d.CreateValidator(element.TargetType, ownerType, new MemberValueAccessBuilder()))
                .ToList();
            return new CompositeValidator(element.CompositionType, validators, element.IgnoreNulls,
                element.CompositionMessageTemplate, element.CompositionTag);
        }
    }

    /// <summary>
    /// 成员值访问器的创建器
    /// </summary>
    public class MemberValueAccessBuilder
    {
    }
}
