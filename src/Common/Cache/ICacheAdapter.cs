/*
 * Declares a factory that returns an ICache, optionally chosen by name.
 */
namespace VALRELIO.Runtime.Common.Cache
{
    public interface ICacheAdapter
    {
        ICache GetInstance(string name=null);
    }
}
