/*
 * Delegates and a tab enumeration for the standalone container: a document-open handler, a
 * parameterless operation callback, and two tab kinds.
 */
using System.Windows;
using com.ibm.team.scm.ui.historyview.view;

namespace com.ibm.team.scm.ui.historyview.standalone
{
    #region DELEGATES
    public delegate void OpenDocumentHandler(object sender, DocumentArgs args);

    public delegate void RunOpDelegate();
    #endregion //DELEGATES

    #region ENUMS
    public enum TabItemType : uint
    {
        HISTORY = 0,
        PROPERTIES = 1
    }
    #endregion // ENUMS
}
