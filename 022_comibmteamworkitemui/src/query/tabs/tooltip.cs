/*
 * Gives a ConditionsBaseTab subclass an ImageSource-typed Source property stored in a registered
 * WPF dependency property, so it can be set through bindings or styles; the getter yields null
 * while no image is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.ibm.team.workitem.ui.query.tabs
{
    public class tooltip : ConditionsBaseTab
    {
        public ImageSource Source
        {
            get
            {
                return this.GetValue(SourceProperty) as ImageSource;
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(tooltip));
    }
}
