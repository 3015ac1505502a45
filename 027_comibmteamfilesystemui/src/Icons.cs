/*
 * Maps icon names to image paths inside this assembly's resources and turns them into WPF images.
 * GetImageUri prefixes a relative path with a pack URI built from the assembly name.
 * GetImageSource wraps that URI in a BitmapImage. GetImage puts the result in an Image control,
 * and on failure it traces a warning and returns null. GetNativeFileImage instead asks the Windows
 * shell for a path's small icon through SHFILEINFO and the Win32 declarations, frees the native
 * handle once the pixels are copied, and falls back to the bundled FILE icon on any exception.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using System.Windows.Forms;

namespace com.ibm.team.filesystem.ui {
    /// <summary>
    /// All members are static. The icon fields hold relative resource paths with backslash
    /// separators, and GetImageUri resolves them against IMAGE_PATH_PREFIX.
    /// </summary>
    public static class Icons {

        /// <summary>
        /// This is the WPF pack scheme with the application authority. Joined with the assembly
        /// name and COMPONENT_RESOURCE_PATH, it addresses a resource compiled into that assembly.
        /// </summary>
        private const string PACK_NAME = "pack://application:,,,/";
        private const string COMPONENT_RESOURCE_PATH = ";component/";

        // Icons used in Tree
        public const string PENDING_PATCHES = "images\\pending_patch.gif";

        /// <summary>
        /// Unlike the const entries, this and the other static string entries are mutable fields
        /// read at run time, not values compiled into calling code.
        /// </summary>
        public static string USER = "images\\user_obj.gif";

        public const string PATCH = "images\\patch_obj.gif";

        public const string WORKSPACE = "images\\workspace_obj.gif";

        public const string STREAM = "images\\stream_obj.gif";

        public const string SOURCE_CONTROL = "images\\streams_obj.gif";

        public const string COMPONENT = "images\\compont_obj.gif";

        public const string COMPONENT_UNLOADED = "images\\compont_unld_obj.gif";

        public const string UNRESOLVED = "images\\pendfold_obj.gif";

        public const string OUTGOING = "images\\out_folder_obj.gif";

        public const string INCOMING = "images\\in_folder_obj.gif";

        public const string SUSPENDED = "images\\suspend_folder.gif";

        public const string BASELINE = "images\\baseline_obj.gif";

        public const string CHANGESET = "images\\change_obj.gif";

        public const string CHANGESET_COMPLETE = "images\\compchange.gif";

        public const string CHANGESET_MANY_WI = "images\\chng-plus-many_obj.gif";

        public const string CHANGESET_ONE_WI = "images\\chng-plus_obj.gif";

        public const string WORKITEM_GENERAL = "images\\wi_general.gif";

        public const string FOLDER = "images\\folder_obj.gif";

        public const string FILE = "images\\file_obj.gif";

        public const string SYMLINK = "images\\symbolic_link.gif";

        public static string TEAM_AREA = "images\\team-area.gif";

        public static string PROJECT_AREA = "images\\project-area.gif";

        public static string REPOSITORY_LOGIN = "images\\repository_logged_in.gif";

        public static string REPOSITORY_LOGOUT = "images\\repository_rep.gif";

        public static string ACTION_LOAD_WS = "images\\load_ws.gif";

        public static string ACTION_UNLOAD_WS = "images\\unload_ws.gif";

        public static string ACTION_LOCK_RESOURCE = "images\\locks.gif"; //$NON-NLS-1$

        public static string ACTION_UNLOCK_RESOURCE = "images\\unlock.gif"; //$NON-NLS-1$

        public static string ACTION_CHANGE_FLOWTARGET = "images\\change_flow_target.gif"; //$NON-NLS-1$

        // Descriptor IDs for underlays, overlays.  
        public const string UNDERLAY_UNRESOLVED = "images\\pending_under.gif";

        public const string OVERLAY_UNREACHABLE = "images\\presence_offline_ovr.gif";

        public const string OVERLAY_IN_OUT = "images\\inout_ovr.gif";

        public const string OVERLAY_OUT_SMALL = "images\\out_ovr.gif";

        public const string OVERLAY_OUT_BIG = "images\\outchg_ovr.gif";

        public const string OVERLAY_OUT_ADD = "images\\outadd_ovr.gif";

        public const string OVERLAY_OUT_DELETE = "images\\outdel_ovr.gif";

        public const string OVERLAY_IN_SMALL = "images\\in_ovr.gif";

        public const string OVERLAY_IN_BIG = "images\\inchg_ovr.gif";

        public const string OVERLAY_IN_ADD = "images\\inadd_ovr.gif";

        public const string OVERLAY_IN_DELETE = "images\\indel_ovr.gif";

        public const string OVERLAY_CURRENT_CHANGESET = "images\\current_ovr.gif";

        public const string OVERLAY_WORKITEM = "images\\chng-plus_ovr.gif";

        public const string OVERLAY_MANY_WORKITEM = "images\\chng-plus-many_ovr.gif";

        public const string OVERLAY_CONFLICT_SMALL = "images\\conf_ovr.gif";

        public const string OVERLAY_CONFLICT_BIG = "images\\conchg_ovr.gif";

        public const string OVERLAY_CONFLICT_ADD = "images\\conadd_ovr.gif";

        public const string OVERLAY_CONFLICT_DELETE = "images\\condel_ovr.gif";

        public const string OVERLAY_CONFLICT_LOCAL_SMALL = "images\\merconflic_ovr.gif";

        public const string OVERLAY_CONFLICT_LOCAL_BIG = "images\\merchg_ovr.gif";

        public const string OVERLAY_CONFLICT_LOCAL_ADD = "images\\meradd_ovr.gif";

        public const string OVERLAY_CONFLICT_LOCAL_DELETE = "images\\merdel_ovr.gif";

        public const string OVERLAY_LOCK_USER = "images\\lock_blue_ovr.gif";

        public const string OVERLAY_LOCK_TEAM = "images\\lock_orange_ovr.gif";

        public const string OVERLAY_BUILD_ERROR = "images\\error_ovr.gif";

        public const string INCOMING_CHANGE = "images\\inchg_obj.gif";

        public const string INCOMING_CHANGE_DIS = "images\\inchgdis_obj.gif";

        public const string OUTGOING_CHANGE = "images\\outchg_obj.gif";

        public const string OUTGOING_CHANGE_DIS = "images\\outchgdis_obj.gif";

        public const string OUTGOING_CHANGE_GROUP_DIS = "images\\outchggroupdis_obj.gif";

        public const string OVERLAY_OUTGOING_CHANGE_DIS = "images\\outchgdis_ovr.gif";

        public const string OVERLAY_OUTGOING_CHANGE_DIS_SMALL = "images\\outdis_ovr.gif";

        public const string OVERLAY_OUTGOING_DELETION_DIS = "images\\outdeldis_ovr.gif";

        public const string OVERLAY_OUTGOING_ADDITION_DIS = "images\\outadddis_ovr.gif";

        public const string TOOLBAR_FILTER_FULLVIEW = "images\\zoom_fullview.gif";

        // Default images for Pending Changes toolbar actions.

        public const string ACTION_NEW_CHANGESET = "images\\create_change.gif";

        public const string ACTION_NEW_BASELINE = "images\\create_baseline.gif";

        public const string ACTION_NEW_SNAPSHOT = "images\\create_snapshot.gif"; //$NON-NLS-1$

        public const string ACTION_DELIVER = "images\\deliver_action.gif";

        public const string ACTION_ACCEPT = "images\\accept_action.gif";

        public const string ACTION_SUSPEND_CHANGESET = "images\\suspend_action.gif";

        /// <summary>
        /// Points at the same file as CHANGESET_COMPLETE.
        /// </summary>
        public const string ACTION_COMPLETE_CHANGESET = "images\\compchange.gif";

        public const string ACTION_SET_CURRENT_CHANGESET = "images\\set_active.gif";

        public const string ACTION_RESUME_CHANGESET = "images\\stepreturn_co.gif";

        public const string ACTION_DISCARD_CHANGESET = "images\\clear.gif";

        /// <summary>
        /// Shares clear.gif with ACTION_DISCARD_CHANGESET.
        /// </summary>
        public const string ACTION_REMOVE_PATCHES = "images\\clear.gif";

        public const string ACTION_CHECKIN = "images\\checkin_chnge.gif";

        static readonly string ASSEMBLY_PATH = typeof(Icons).Assembly.GetName().Name;

        /// <summary>
        /// Computed once during type initialization. Static field initializers run in textual
        /// order, so ASSEMBLY_PATH must stay declared above this field, or it would still be null
        /// when the strings are joined.
        /// </summary>
        static readonly string IMAGE_PATH_PREFIX
            = PACK_NAME + ASSEMBLY_PATH + COMPONENT_RESOURCE_PATH;

        /// <summary>
        /// The name is appended without checks. For example, FILE yields the prefix followed by
        /// "images\\file_obj.gif". A name that makes an invalid absolute URI causes the Uri
        /// constructor to throw UriFormatException.
        /// </summary>
        public static Uri GetImageUri(string iconName)
        {
            return new Uri(IMAGE_PATH_PREFIX + iconName, UriKind.Absolute);
        }

        /// <summary>
        /// Exceptions from building the URI or the bitmap reach the caller unhandled. GetImage is
        /// the variant that catches them.
        /// </summary>
        public static ImageSource GetImageSource(string iconName)
        {
            Uri imageUri = GetImageUri(iconName);

            return new BitmapImage(imageUri);
        }

        /// <summary>
        /// Any failure while building the source is traced as a warning and turned into a null
        /// return, so callers must handle a null Image.
        /// </summary>
        public static Image GetImage(string iconName)
        {
            try
            {
                return new Image { Source = GetImageSource(iconName) };
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Frees the icon handle that SHGetFileInfo returns in SHFILEINFO. That handle belongs to
        /// the caller.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(nint hIcon);

        // This unfortunately does not append all other stuff to the bottom like when it is
        //  in a file explorer window.
        public static ImageSource GetNativeFileImage(string path)
        {
            try
            {
                // The new struct starts zeroed, so hIcon stays 0 unless the shell fills it in. The
                // finally block relies on this.
                SHFILEINFO fileInfo = new SHFILEINFO();
                // Combined, the flags are SHGFI_SMALLICON | SHGFI_ICON = 0x101, a request for the
                // small icon handle. The size argument tells the shell how large the receiving
                // struct is.
                Win32.SHGetFileInfo(path, 0, ref fileInfo,
                    (uint)Marshal.SizeOf(fileInfo),
                    Win32.SHGFI_SMALLICON | Win32.SHGFI_ICON);
                // The inner try/finally destroys the handle whether or not the conversion
                // succeeds. The outer catch still gets a chance to supply the fallback image.
                try
                {
                    // CreateBitmapSourceFromHIcon copies the icon into a managed BitmapSource,
                    // which is why the handle can be destroyed immediately afterwards.
                    // Int32Rect.Empty takes the whole icon.
                    return Imaging.CreateBitmapSourceFromHIcon(
                        fileInfo.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // A zero handle means no icon was returned, so there is nothing to free.
                    if (fileInfo.hIcon != 0)
                        DestroyIcon(fileInfo.hIcon);
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, e.ToString());
                // Falls back to the bundled generic file icon, so callers still get an image when
                // the shell lookup or conversion throws.
                return GetImageSource(FILE);
            }
        }
    }

    /// <summary>
    /// Uses sequential Unicode layout to mirror the shell's file-info structure. Field order and
    /// the fixed string lengths must match the native layout, or SHGetFileInfo writes to the wrong
    /// offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct SHFILEINFO {
      public nint hIcon;
      public int iIcon;
      public uint dwAttributes;
      /// <summary>
      /// An inline buffer of MAX_PATH characters, not a pointer.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Shlobj.MAX_PATH)]
      public string szDisplayName;
      /// <summary>
      /// An inline buffer of 80 characters for the type name.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
      public string szTypeName;
    }

    internal class Win32 {
      /// <summary>
      /// These are flag values for SHGetFileInfo's uFlags and are combined with bitwise OR.
      /// </summary>
      public const uint SHGFI_ICON = 0x000000100;     // get icon
      /// <summary>
      /// Because this value is zero, the large icon is what the shell returns whenever
      /// SHGFI_SMALLICON is not set.
      /// </summary>
      public const uint SHGFI_LARGEICON = 0x000000000;    // get large icon
      public const uint SHGFI_SMALLICON = 0x000000001;    // get small icon

      const string SHELL32_DLL = "shell32.dll";
      /// <summary>
      /// The return value's meaning depends on uFlags. The icon itself comes back through the ref
      /// SHFILEINFO argument.
      /// </summary>
      [DllImport(SHELL32_DLL)]
      public static extern nint SHGetFileInfo(
          string pszPath,
          uint dwFileAttributes,
          ref SHFILEINFO psfi,
          uint cbSizeFileInfo,
          uint uFlags);
    }
}
