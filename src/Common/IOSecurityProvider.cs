/*
 * Wraps an optional logon as another account: the constructor builds an ImpersonateUser only when
 * credentials are given, RequestRight calls ImpersonateValidUser at most once per instance and
 * reports LoginSuccessful, and Dispose disposes the ImpersonateUser if one was built.
 */
using System;

namespace VALRELIO.Runtime.Common
{
    public class IOSecurityProvider : IDisposable
    {
        private string _domain;
        private string _userName;
        private string _password;
        private bool _isRightRequested;
        private ImpersonateUser _iu;

        public IOSecurityProvider(string domain, string userName, string passwod)
        {
            _domain = domain;
            _userName = userName;
            _password = passwod;

            // Both userName and password must be non-empty for impersonation to be set up; domain
            // may be null or empty.
            if (!string.IsNullOrEmpty(_userName) && !string.IsNullOrEmpty(passwod))
            {
                _iu = new ImpersonateUser();
            }
        }

        public bool RequestRight()
        {
            if (_iu != null)
            {
                // Later calls skip the logon and return the result of the first attempt.
                if (!_isRightRequested)
                {
                    _iu.ImpersonateValidUser(_domain, _userName, _password);
                    _isRightRequested = true;
                }

                return _iu.LoginSuccessful;
            }

            return false;
        }

        public void Dispose()
        {
            if (_iu != null)
            {
                _iu.Dispose();
            }
        }
    }
}
