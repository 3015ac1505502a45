using System;
using System.Runtime.InteropServices;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.core.utils
{
    /**
     *  Enumeration to define which items to be marked as changed if 
     *  using SHChangeNotify utility
     *  used by Shell32.SHChangeNotify
     */
    [ComVisibleAttribute(false)]
    public enum SHCNE_FLAGS : uint
    {
        /// <summary>
        /// All the event values are bit flags for the native SHChangeNotify call. SHCNE_ALLEVENTS
        /// sets every bit below the top one.
        /// </summary>
        SHCNE_ALLEVENTS = 0x7FFFFFFF,
        SHCNE_ATTRIBUTES = 0x00000800,     // fires on folder attribute changes
        SHCNE_UPDATEDIR = 0x00001000,     // fires on folder content changes
        SHCNE_UPDATEITEM = 0x00002000      // fires on single item changes only
    }

    /**
     * Type flags may not be used in combination with each other
     * used by Shell32.SHChangeNotify
     */
    [ComVisibleAttribute(false)]
    public enum SHCNF_FLAGS : uint
    {
        SHCNF_DWORD = 0x0003,        // dwItem1 and dwItem2 are the data
        SHCNF_PATHW = 0x0005,        // dwItem1 and dwItem2 are both path names as TCHAR[MAX_PATH] buffers
        SHCNF_PRINTERW = 0x0006, // both are printer friendly names as TCHAR[MAX_PATH] buffers
        /// <summary>
        /// SHCNF_TYPE is the mask for the low byte that holds the item type. FLUSH and FLUSHNOWAIT
        /// are high bits that can be ORed with one type.
        /// </summary>
        SHCNF_TYPE = 0x00FF,
        SHCNF_FLUSH = 0x1000,
        SHCNF_FLUSHNOWAIT = 0x3000
    }
        
    /**
     *  This class is a collection of methods and variables for interacting with
     *  Windows' Shell32.dll and ShlObj.h
     */
    [ComVisibleAttribute(false)]
    public static class Shell32
    {
        /**
         *  Native method for resynching explorer window views
         */
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public extern static void SHChangeNotify(uint eventId, uint uFlags, IntPtr param1, IntPtr param2);

        /// <summary>
        /// Executes the specify file.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="directory">The directory.</param>
        /// <param name="showCmd">The show command.</param>
        /// <returns></returns>
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public extern static int ShellExecute(IntPtr hwnd, string Operation, string filename, string parameters, string directory, int showCmd);

        /**
         *  Refresh the file explorer items for a given path
         */
        public static void RefreshItemInExplorer(String path)
        {
            try
            {
                // The string is marshalled as UTF-16 to match the wide-character PATHW type flag.
                IntPtr p = Marshal.StringToHGlobalUni(path);
                // SHCNF_FLUSH makes the call wait until the notification is processed, so the
                // buffer can be freed straight after it returns.
                SHChangeNotify((uint)SHCNE_FLAGS.SHCNE_UPDATEITEM, (uint)(SHCNF_FLAGS.SHCNF_PATHW | SHCNF_FLAGS.SHCNF_FLUSH), p, p);
                // If SHChangeNotify throws, the free is skipped and the block stays allocated.
                Marshal.FreeHGlobal(p);
            }
            catch (Exception e)
            {
                RTCTrace.Exception(e);
            }
        }

        /**
         *  Refresh the file explorer folder attributes for a given path
         */
        public static void RefreshFolderAttributesInExplorer(String path)
        {
            try
            {
                IntPtr p = Marshal.StringToHGlobalUni(path);
                // Attribute events use only the first item, so the second pointer is zero.
                SHChangeNotify((uint)SHCNE_FLAGS.SHCNE_ATTRIBUTES, (uint)(SHCNF_FLAGS.SHCNF_PATHW | SHCNF_FLAGS.SHCNF_FLUSH), p, IntPtr.Zero);
                Marshal.FreeHGlobal(p);
            }
            catch (Exception e)
            {
                RTCTrace.Exception(e);
            }
        }

        /**
         *  Refresh the file explorer folder for a given path
         */
        public static void RefreshFolderInExplorer(String path)
        {
            try
            {
                IntPtr p = Marshal.StringToHGlobalUni(path);
                // UPDATEDIR makes Explorer re-read the folder's contents, not just its entry.
                SHChangeNotify((uint)SHCNE_FLAGS.SHCNE_UPDATEDIR, (uint)(SHCNF_FLAGS.SHCNF_PATHW | SHCNF_FLAGS.SHCNF_FLUSH), p, IntPtr.Zero);
                Marshal.FreeHGlobal(p);
            }
            catch (Exception e)
            {
                RTCTrace.Exception(e);
            }
        }

         /// <summary>
        /// Opens the folder.
        /// </summary>
        /// <param name="Folder">The folder.</param>
        public static void OpenFolder(string Folder)
        {
            // 3 is the show command that opens the window maximized. The return value is ignored,
            // so failures go unnoticed.
            ShellExecute(IntPtr.Zero, "open", Folder, null, null, 3);
        }

        /// <summary>
        /// Explores the folder.
        /// </summary>
        /// <param name="Folder">The folder.</param>
        public static void ExploreFolder(string Folder)
        {
            // The "explore" verb opens the folder with the navigation pane, unlike "open".
            ShellExecute(IntPtr.Zero, "explore", Folder, null, null, 3);
        }

        /// <summary>
        /// Browses the file.
        /// </summary>
        /// <param name="FileName">Name of the file.</param>
        public static void OpenFile(string FileName)
        {
            // A null verb runs the file's default verb. 1 is the show command for a normal window.
            ShellExecute(IntPtr.Zero, null, FileName, null, null, 1);
        }
    }
}
