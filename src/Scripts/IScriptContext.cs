/*
 * Holds the named parameters a script runs with, set one at a time or from a map, plus flags for
 * security checking and CLR access. VisitParameters passes parameter names and values to a
 * callback.
 */
using System;
using System.Collections.Generic;

namespace VALRELIO.Runtime.Scripts
{
    public interface IScriptContext
    {
        void SetParameter(string name, object value);

        void SetParameters(IDictionary<string,object> map);

        object GetParameter(string name);

        bool ContainsParameter(string name);

        void RemoveParameter(string name);

        bool SecurityChecked
        {
            get;
            set;
        }

        bool AllowClr
        {
            get;
            set;
        }

        void VisitParameters(Action<string, object> callback);
    }
}
