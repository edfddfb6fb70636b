/*
 * Asks Windows, through WinVerifyTrust, whether a file's Authenticode signature is trusted,
 * without showing any UI. IsSignatureTrusted copies the path into an unmanaged WINTRUST_FILE_INFO
 * and points a WINTRUST_DATA at it. It then runs the generic verify action and frees the unmanaged
 * block whether the call returns or throws.
 */
using System;
using System.Runtime.InteropServices;

namespace LorroRix.Helper
{
    /// <summary>
    /// The wintrust call that checks a downloaded installer's Authenticode signature before it
    /// is run.
    /// </summary>
    public static class WinTrustHelper
    {
        /// <summary>
        /// Selects the generic Authenticode policy. The constants below ask for no UI, no
        /// revocation checking, a file subject and no kept state handle.
        /// </summary>
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_IGNORE = 0;

        /// <summary>
        /// Field order and the Unicode charset must match the native layout, so pcwszFilePath
        /// marshals as a pointer to a wide string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_DATA
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// True only when the file carries an Authenticode signature that Windows trusts.
        /// </summary>
        public static bool IsSignatureTrusted(string filePath)
        {
            var fileInfo = new WINTRUST_FILE_INFO
            {
                cbStruct = (uint)Marshal.SizeOf<WINTRUST_FILE_INFO>(),
                pcwszFilePath = filePath
            };
            // pFile must be a pointer, so the file info is copied into unmanaged memory that the
            // finally block releases.
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf<WINTRUST_FILE_INFO>());
            // false is passed because the block is new and holds no earlier structure to destroy.
            Marshal.StructureToPtr(fileInfo, pFile, false);
            try
            {
                var data = new WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf<WINTRUST_DATA>(),
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = pFile,
                    dwStateAction = WTD_STATEACTION_IGNORE
                };
                Guid action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
                // A zero status means trusted. Any nonzero status gives false.
                return WinVerifyTrust(IntPtr.Zero, ref action, ref data) == 0;
            }
            finally
            {
                // Frees the unmanaged copy of the path string made by StructureToPtr. This must
                // come before FreeHGlobal, which releases only the block.
                Marshal.DestroyStructure<WINTRUST_FILE_INFO>(pFile);
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
