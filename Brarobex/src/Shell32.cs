/*
 * Deletes a file or folder through the Windows shell's SHFileOperation, so that with FOF_ALLOWUNDO
 * the item goes to the Recycle Bin instead of being removed outright. The two single-argument
 * overloads differ only in whether warnings and error dialogs may appear.
 */
using System;
using System.Runtime.InteropServices;

namespace Brarobex {
    public class Shell32 {
        public enum FileOperationType: uint {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004
        }

        /// <summary>
        /// Members combine bitwise into the struct's 16-bit fFlags field.
        /// </summary>
        [Flags()]
        public enum FileOperationFlags: ushort {
            FOF_SILENT = 0x0004,
            FOF_NOCONFIRMATION = 0x0010,
            FOF_ALLOWUNDO = 0x0040,
            FOF_SIMPLEPROGRESS = 0x0100,
            FOF_NOERRORUI = 0x0400,
            FOF_WANTNUKEWARNING = 0x4000
        }

        //http://msdn.microsoft.com/en-us/library/windows/desktop/bb775799.aspx
        //http://msdn.microsoft.com/en-us/library/windows/desktop/aa776467.aspx
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEOPSTRUCT {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public FileOperationType wFunc;
            public string pFrom;
            public string pTo;
            public FileOperationFlags fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);
        
        public static bool Recycle(string path, FileOperationFlags flags) {
            try {
                SHFILEOPSTRUCT fs = new SHFILEOPSTRUCT();
                fs.wFunc = FileOperationType.FO_DELETE;
                // pFrom is a list of null-terminated paths ended by an empty string, so the
                // appended nulls end both this path and the list; the bare path would leave the
                // list unterminated.
                fs.pFrom = path + '\0' + '\0';
                fs.fFlags = flags;
                SHFileOperation(ref fs);
                // true reports only that no exception was thrown; the native result code and
                // fAnyOperationsAborted are not examined.
                return true;
            } catch (Exception) {
                return false;
            }
        }
        /// <summary>
        /// FOF_WANTNUKEWARNING asks the shell to warn before deleting permanently when the item
        /// cannot be recycled.
        /// </summary>
        public static bool Recycle(string path) {
            return Recycle(path, FileOperationFlags.FOF_ALLOWUNDO |
                                 FileOperationFlags.FOF_NOCONFIRMATION |
                                 FileOperationFlags.FOF_WANTNUKEWARNING);
        }
        /// <summary>
        /// FOF_SILENT hides the progress dialog and FOF_NOERRORUI suppresses error dialogs, so
        /// failures pass unseen.
        /// </summary>
        public static bool RecycleSilent(string path) {
            return Recycle(path, FileOperationFlags.FOF_ALLOWUNDO |
                                 FileOperationFlags.FOF_NOCONFIRMATION |
                                 FileOperationFlags.FOF_NOERRORUI |
                                 FileOperationFlags.FOF_SILENT);
        }
    }
}
