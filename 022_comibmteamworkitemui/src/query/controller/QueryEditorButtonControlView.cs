/*
 * Button strip for the query editor; the Run button click asks the owning controller to run the
 * current query expression.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.query.controller
{
    /// <summary>
    /// Interaction logic for QueryEditorButtonControlView.xaml
    /// </summary>
    public partial class QueryEditorButtonControlView : UserControl
    {
        private readonly QueryEditorController queryEditorController;

        public QueryEditorButtonControlView(QueryEditorController queryEditorController)
        {

            this.InitializeComponent();
            this.queryEditorController = queryEditorController;
        }

        /// <summary>
        /// Hands off to RunQueryExpression, which needs the columns tab to exist already.
        /// </summary>
        private void OnRunbuttonclick(object sender, RoutedEventArgs e)
        {
            queryEditorController.RunQueryExpression();
        }

    }
}
