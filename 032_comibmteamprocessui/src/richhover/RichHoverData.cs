using System;
using System.Windows;

namespace com.ibm.team.process.ui.richhover
{
    public class RichHoverData
    {
        public String SmallPreview;
        public String LargePreview;
        public Size SmallSize;
        public Size LargeSize;
        public String IconUrl;
        public String Title;
        /// <summary>
        /// If this property is true then the client will need to authenticate to get the preview.
        /// </summary>
        public Boolean RequiresAuthentication;
    }
}
