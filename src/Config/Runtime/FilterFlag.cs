/*
 * Lists the ways a filter can match: regular expression, containment or equality.
 */
namespace VALRELIO.Runtime.Config.Runtime
{
    public enum FilterFlag
    {
        RegExpress,
        Contain,
        Equal,
    }
}
