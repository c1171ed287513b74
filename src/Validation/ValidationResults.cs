/*
 * Holds the outcome of validation. ValidationURI is the path a result belongs to, ValidationResult
 * is one message with its owner, tag and producing validator, and ValidationResults collects them
 * in the order they are added. Validators append through AddResult while running. Callers then
 * read IsValid or enumerate the entries. Only results whose ResultType is Error make the
 * collection invalid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VALRELIO.Runtime.Validation
{
    /// <summary>
    /// 校验结果的键：被校验内容的路径
    /// </summary>
    public class ValidationURI
    {
        /// <summary>
        /// 初始化<see cref="ValidationURI"/>实例
        /// </summary>
        /// <param name="path">被校验内容的路径</param>
        public ValidationURI(string path)
        {
            // The path is stored as given and not checked. Validator.Validate passes an empty path
            // for the top-level object.
            Path = path;
        }

        /// <summary>
        /// 被校验内容的路径
        /// </summary>
        public string Path { get; private set; }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>
    /// 一条校验结果
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// 初始化<see cref="ValidationResult"/>实例
        /// </summary>
        public ValidationResult(string message, object target, ValidationURI key, string tag, Validator validator)
        {
            Message = message;
            Target = target;
            Key = key;
            Tag = tag;
            Validator = validator;
            // Every result starts as an Error. Because ResultType has a public setter, a caller
            // can lower it later, and IsValid then stops counting that result.
            ResultType = ResultType.Error;
        }

        /// <summary>提示信息</summary>
        public string Message { get; private set; }

        /// <summary>校验对象的所有者</summary>
        public object Target { get; private set; }

        /// <summary>结果的键</summary>
        public ValidationURI Key { get; private set; }

        /// <summary>结果的标识</summary>
        public string Tag { get; private set; }

        /// <summary>产生结果的校验器</summary>
        public Validator Validator { get; private set; }

        /// <summary>结果类型</summary>
        public ResultType ResultType { get; set; }

        public override string ToString()
        {
            // Gives, for example, "[Error] Name: required". A null Key prints as an empty segment.
            return string.Format("[{0}] {1}: {2}", ResultType, Key, Message);
        }
    }

    /// <summary>
    /// 校验结果集合
    /// </summary>
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        /// <summary>
        /// 加入一条校验结果
        /// </summary>
        public void AddResult(ValidationResult result)
        {
            _results.Add(result);
        }

        /// <summary>
        /// 是否校验通过：没有错误类型的结果
        /// </summary>
        public bool IsValid
        {
            // An empty collection is valid, as is one holding only results whose type has been
            // changed away from Error.
            get { return !_results.Any(r => r.ResultType == ResultType.Error); }
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return _results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            // Each result goes on its own line using its ToString. An empty collection gives an
            // empty string.
            return string.Join(Environment.NewLine, _results);
        }
    }
}
