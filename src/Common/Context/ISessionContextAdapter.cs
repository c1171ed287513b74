/*
 * Declares adapters that supply a session key and a SessionContext; the derived interface also
 * builds one for a given user.
 */
namespace VALRELIO.Runtime.Common.Context
{
    public interface ISessionContextAdapter
    {
        string GetSessionKey();

        SessionContext GetSessionContext();
    }

    public interface ISessionContextAdapter2:ISessionContextAdapter
    {
        SessionContext GetSessionContext(long userId, string userCode);
    }
}
