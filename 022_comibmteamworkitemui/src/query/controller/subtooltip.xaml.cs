/*
 * Extends the subcondition group control with an ImageSource property, source, backed by the
 * Source dependency property, registered with com.ibm.team.workitem.ui.query.tabs.tooltip as owner
 * type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.ibm.team.workitem.query.rest.dto;
namespace com.ibm.team.workitem.ui.query.controller
{
    public class subtooltip : Subconditions
    {
        public ImageSource source
        {
            get { return GetValue(SourceProperty) as ImageSource; }
            set { SetValue(SourceProperty, value); }
        }
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(com.ibm.team.workitem.ui.query.tabs.tooltip));

    }
}
