/*
 * Edits an integer attribute: the label shows the attribute name followed by an asterisk, and each
 * text change is checked so that listeners hear whether the value is a valid integer.
 */
using System.Windows.Controls;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.utils.validationrule;

namespace com.ibm.team.workitem.ui.usercontrols.LightWeightAttributeWidgets
{
  /// <summary>
  /// Interaction logic for LWIntegerAttributeWidget.xaml
  /// </summary>
  public partial class LWIntegerAttributeWidget : AttributeWidget
  {
    public LWIntegerAttributeWidget( Attribute attribute )
      : base( attribute )
    {
      InitializeComponent();      
      // Bindings in the text box resolve against this widget.
      this.integerValue.DataContext = this;
      this.stringName.Content = attribute.Label + " * ";
    }

    public override void SetFocus()
    {
      this.integerValue.Focus();
    }

    private void TextBox_TextChanged( object sender, TextChangedEventArgs e )
    {
      if ( IntegerValidationRule.IsValid( Value ) )
      {
        RaiseValidValueEnteredEvent();
      }
      else
      {
        RaiseInvalidValueEnteredEvent();
      }
    }
  }
}
