using System;
using Microsoft.VisualStudio.Text.Editor;
using System.ComponentModel.Composition;

namespace com.ibm.team.foundation.annotation.marker
{
    /*
     * Editor option defining the width of the marker margin. The value is kept between the
     * minimum and maximum bounds specified below.
    */
    [Export(typeof(EditorOptionDefinition))]
    public sealed class MarkMarginWidth : ViewOptionDefinition<double>
    {

        public override double Default
        {
            get { return 8d; }
        }

        public override bool IsValid(ref double proposedValue)
        {
            // Out-of-range widths are clamped into 3 to 20 rather than rejected, so every value is
            // accepted.
            proposedValue = Math.Min(Math.Max(proposedValue, 3d), 20d);
            return true;
        }

        public override EditorOptionKey<double> Key
        {
            get { return MarkerElement.MarkMarginWidthId; }
        }
    }
}
