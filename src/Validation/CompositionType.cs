namespace VALRELIO.Runtime.Validation
{
    /// <summary>
    /// Describes how a composite validator will combine its elements.
    /// </summary>
    public enum CompositionType
    {
        /// <summary>
        /// Everything is combined via an "and" clause. If any ValueValidator fails, the entire group fails.
        /// </summary>
        And,
        /// <summary>
        /// Everything is combined via an "or" clause. If any ValueValidator passes, the entire group passes.
        /// </summary>
        Or
    }
}
