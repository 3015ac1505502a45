/*
 * Header strip for the query editor holding the query name. SetTabData loads the name from the
 * fetched query and then listens for edits, which update QueryName and the controller's dirty
 * flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.query.controller
{
    /// <summary>
    /// Interaction logic for QueryHeaderControlView.xaml
    /// </summary>
    public partial class QueryHeaderControlView : UserControl
    {
        public string QueryName { get; private set; }
       

        public QueryHeaderControlView(QueryEditorController queryEditorController)
        {

            this.InitializeComponent();
            QueryName = string.Empty;
            this.queryEditorController = queryEditorController;
        }

        private readonly QueryEditorController queryEditorController;

        /// <summary>
        /// Sets the text before attaching the TextChanged handler, so the first fill from the
        /// fetched query does not mark the editor modified.
        /// </summary>
        public void SetTabData(QueryEditorData data)
        {
            if (data == null)
                return;
            QueryNameTextBox.Text = data.QueryDto != null ? data.QueryDto.Name : string.Empty;
            QueryName = QueryNameTextBox.Text;
            // An empty name, such as for a new query, keeps the editor clean.
            if (string.IsNullOrEmpty(QueryNameTextBox.Text))
            {
                queryEditorController.SetEditorModifiedStatus(false);
            }

            QueryNameTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(
                this.QueryNameTextBoxTextChanged);
        }

        /// <summary>
        /// Clearing the box marks the editor unmodified and leaves QueryName at its last non-empty
        /// value: typing "Bugs" and then deleting it leaves QueryName as "Bugs".
        /// </summary>
        private void QueryNameTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(QueryNameTextBox.Text))
            {
                queryEditorController.SetEditorModifiedStatus(false);
                return;
            }
            queryEditorController.SetEditorModifiedStatus(true);
            QueryName = QueryNameTextBox.Text;
        }
    }
}
