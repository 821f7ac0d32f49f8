namespace UninstallHelper
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Calls into Windows' kernel32.
    /// </summary>
    internal static class Win32
    {
        /// <summary>
        /// Flags of MoveFileEx.
        /// </summary>
        [Flags]
        internal enum MoveFileFlags
        {
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x4
        }

        /// <summary>
        /// Moves a file; with a null new name and MOVEFILE_DELAY_UNTIL_REBOOT, the file is
        /// deleted at the next restart.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);
    }
}
