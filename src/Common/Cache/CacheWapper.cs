/*
 * Concrete AbstractCache that only passes its name and store to the base constructor.
 */
using System.Runtime.Caching;

namespace VALRELIO.Runtime.Common.Cache
{
    public class  CacheWapper: AbstractCache
    {
        public CacheWapper(string name, ObjectCache cache)
            : base(name,cache)
        {
        }
    }
 
}
