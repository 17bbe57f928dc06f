/*
 * Finds a display name for the signed-in Windows user, first from Secur32's GetUserNameEx. When
 * that fails or returns nothing, it falls back to the account name of the current WindowsIdentity.
 * Any exception gives an empty string.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Principal;
using EvroNo.Common;

namespace EvroNo.Client.Helpers
{
	public class LocalMachineHelper
	{
        [DllImport("Secur32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetUserNameEx(int nameFormat, StringBuilder lpNameBuffer, ref uint lpnSize);

        public static string GetCurrentUserFullName()
        {
            try
            {
                // The buffer holds 256 characters, and nameBufferSize passes that capacity in by
                // reference.
                var userName = new StringBuilder(256);
                var nameBufferSize = (uint)userName.Capacity;
                var success = GetUserNameEx(3, userName, ref nameBufferSize);
                var fullUserName = success ? userName.ToString() : string.Empty;

                if (string.IsNullOrEmpty(fullUserName))
                {
	                var currentWindowsUser = WindowsIdentity.GetCurrent();
                    if (currentWindowsUser == null)
                        return string.Empty;

	                var ntName = currentWindowsUser.Name;
                    currentWindowsUser.Dispose();
                    var backslashIndex = ntName.IndexOf("\\");

                    return backslashIndex == -1 ? ntName.SplitCamelCase() : ntName.Substring(backslashIndex + 1).SplitCamelCase();
                }

                return fullUserName;
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

		public static void WriteDiag(string message, params string[] args)
		{
			message = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss:fff") + " : " + message;
		} 
	}
}
