namespace com.ibm.team.foundation.ui.annotation.utils
{
    /// <summary>
    /// The scroll bar that IVsTextView.GetScrollInfo reports on (the Win32 SB_ values).
    /// </summary>
    enum SB
    {
        SB_HORZ = 0,
        SB_VERT = 1
    }
}
