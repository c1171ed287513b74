/*
 * Holds a user's session data. Language, user name and user code live in the base dictionary,
 * while the user id and context key sit in private fields set once by the constructor. Because
 * those two fields are outside the dictionary, serialization writes and reads them explicitly
 * alongside the base data.
 */
using System;
using System.Text;
using System.Resources;

using System.Runtime.Serialization;
using System.Xml.Serialization;


namespace VALRELIO.Runtime.Common.Context
{
    [Serializable]
    public class SessionContext : DataContextDictionary
    {
        private string _contextKey;
        private string _userID;

        public string ContextKey
        {
            get { return this._contextKey; }
        }

        public string UserID
        {
            get { return this._userID; }
        }

        public int LangID
        {
            get { return (int)this.GetValue("LangID"); }
            set { this.SetValue("LangID", value); }
        }

        public string UserName
        {
            get { return (string)this.GetValue("UserName"); }
            set { this.SetValue("UserName", value); }
        }

        public string UserCode
        {
            get { return (string)this.GetValue("UserCode"); }
            set { this.SetValue("UserCode", value); }
        }

        public SessionContext(string userId, int langID, string contextKey)
        {
            this._contextKey = contextKey;
            // LangID is stored in the dictionary up front because its getter unboxes without a
            // null check.
            this.LangID = langID;
            this._userID = userId;
        }


        private SessionContext(SessionContext ctx)
            : base(ctx)
        {
        }



        protected SessionContext(SerializationInfo info, StreamingContext ctx)
            : base(info, ctx)
        {
            // The names read here must match the ones written in GetObjectData below, or
            // deserialization fails to find them.
            this._userID = info.GetString("UserID");
            this._contextKey = info.GetString("ContextKey");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext ctx)
        {
            base.GetObjectData(info, ctx);

            info.AddValue("UserID", this._userID);
            info.AddValue("ContextKey", this._contextKey);
        }

    }
}
