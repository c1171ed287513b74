/*
 * Logs a Windows user on, duplicates the resulting token and impersonates that identity on the
 * current thread until Dispose. The intended order is ImpersonateValidUser, then work under the
 * identity, then Dispose, typically inside a using block. A failed logon or duplication throws
 * nothing and leaves LoginSuccessful false. A missing native library is caught in the same way.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// 以指定的 Windows 用户身份模拟当前线程
    /// </summary>
    /// <remarks>
    /// Logs the user on through advapi32's LogonUser. Where that API is absent (outside Windows)
    /// the logon fails and LoginSuccessful stays false.
    /// </remarks>
    public class ImpersonateUser : IDisposable
    {
        /// <summary>
        /// Win32 constants: logon type 2 is an interactive logon and provider 0 is the default
        /// logon provider.
        /// </summary>
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        private IntPtr _token = IntPtr.Zero;
        private IntPtr _tokenDuplicate = IntPtr.Zero;
        private WindowsImpersonationContext _impersonationContext;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, ref IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateToken(IntPtr existingToken, int impersonationLevel, ref IntPtr duplicateToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// 是否登录并模拟成功
        /// </summary>
        public bool LoginSuccessful { get; private set; }

        /// <summary>
        /// 登录并模拟指定用户
        /// </summary>
        public void ImpersonateValidUser(string domain, string userName, string password)
        {
            try
            {
                // DuplicateToken runs only when LogonUser succeeded, because && short-circuits.
                // Impersonation level 2 is SecurityImpersonation. When either call returns false,
                // nothing is impersonated and LoginSuccessful keeps its earlier value.
                if (LogonUser(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref _token)
                    && DuplicateToken(_token, 2, ref _tokenDuplicate))
                {
                    _impersonationContext = new WindowsIdentity(_tokenDuplicate).Impersonate();
                    LoginSuccessful = _impersonationContext != null;
                }
            }
            catch (DllNotFoundException)
            {
                LoginSuccessful = false;
            }
            catch (EntryPointNotFoundException)
            {
                LoginSuccessful = false;
            }
        }

        /// <summary>
        /// 撤销模拟并关闭句柄
        /// </summary>
        public void Dispose()
        {
            // Undoes the impersonation before closing the handles it was built on. Each field is
            // reset afterwards, so a second Dispose does nothing and never closes a handle twice.
            if (_impersonationContext != null)
            {
                _impersonationContext.Undo();
                _impersonationContext = null;
            }
            if (_tokenDuplicate != IntPtr.Zero)
            {
                CloseHandle(_tokenDuplicate);
                _tokenDuplicate = IntPtr.Zero;
            }
            if (_token != IntPtr.Zero)
            {
                CloseHandle(_token);
                _token = IntPtr.Zero;
            }
        }
    }
}
