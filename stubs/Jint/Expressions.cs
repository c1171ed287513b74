// Stand-in for the old Jint interpreter's parsed-script types, which no registry serves; the
// parsing itself is done by NuGet's Jint 4 (see JintEngine.Compile).
namespace Jint.Expressions
{
    /// <summary>
    /// 已解析的脚本语句，保存其源代码
    /// </summary>
    public class Statement
    {
        internal Statement(string source)
        {
            Source = source;
        }

        internal string Source { get; }
    }

    /// <summary>
    /// 已解析的完整脚本
    /// </summary>
    public class Program : Statement
    {
        internal Program(string source, Prepared<Acornima.Ast.Script> prepared)
            : base(source)
        {
            Prepared = prepared;
        }

        internal Prepared<Acornima.Ast.Script> Prepared { get; }
    }
}
