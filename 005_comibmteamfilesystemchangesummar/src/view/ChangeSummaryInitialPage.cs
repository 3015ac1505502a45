namespace com.ibm.team.filesystem.changesummary.view {
    /// <summary>
    /// Interaction logic for ChangeSummaryInitialPage.xaml
    /// </summary>
    public partial class ChangeSummaryInitialPage {

        #region Public Instance Methods

        /// <summary>
        /// Sets the text of the displayed message.
        /// </summary>
        public void SetMessage(string msg) {
            changeSummaryMessageBlock.Text = msg;
        }
        #endregion

        #region Public Constructors

        /// <summary>
        /// Creates a new instance of the <code>ChangeSummaryInitialPage</code> class.
        /// </summary>
        public ChangeSummaryInitialPage() {
            InitializeComponent();
            // The named text block exists only after InitializeComponent has loaded the XAML, so
            // the default message must be set after it.
            SetMessage(resources.ChangeSummaryViewResources.DefaultMessageText);
        }

        #endregion

    }
}
