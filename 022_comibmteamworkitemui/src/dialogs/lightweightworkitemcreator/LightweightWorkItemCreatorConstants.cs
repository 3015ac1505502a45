/*
 * Holds three static integer codes, OK, WARNING and ERROR, set to 0, 2 and 4, for shared use.
 */
namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator
{
    public class LightweightWorkItemCreatorConstants
    {
        public LightweightWorkItemCreatorConstants()
        {
        }

        public static int OK = 0;
        public static int WARNING = 2;
        public static int ERROR = 4;
    }
}
