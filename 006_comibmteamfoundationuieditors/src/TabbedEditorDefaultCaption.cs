/*
 * Shows an item label and an editable item name, with itself as DataContext. The first text change
 * after loading or after JustLoaded is set is treated as loading and only clears the flag. Later
 * edits mark the controller's page dirty, store the text through ItemName and raise
 * CaptionChangedEvent with the original sender.
 */
using System.Web;

using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using com.ibm.team.foundation.ui.util;

namespace com.ibm.team.foundation.ui.editors {
    /// <summary> A control that renders standard caption and item label text boxes on top of any RtcTabbedEditorControl 
    /// 
    /// This control is experimental, not necessarily complete, and subject to change.
    /// </summary>
    public partial class TabbedEditorDefaultCaption : UserControl, INotifyPropertyChanged {
        #region New Constructors, Destructors, etc

        public TabbedEditorDefaultCaption() {

            InitializeComponent();

            this.JustLoaded = true;

            this.DataContext = this;

        }

        #endregion 
        #region Properties accessed by other objects

        public bool JustLoaded { get; set; }

        public string ItemLabel {
            get { return itemLabel; }
            set {
                itemLabel = value;
                Notify("ItemLabel");
            }
        }
        private string itemLabel;

        public string ItemName {
            get { return itemName; }
            set {
                // The value goes through HtmlToStringConverter, and HttpUtility.HtmlDecode then
                // turns entities such as &amp; into plain characters.
                itemName = HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(value)); ;
                Notify("ItemName");
            }
        }
        private string itemName;

        public RtcEditViewController Controller { get; set; }

        #endregion
        #region Message Handlers
        private void _Text_Box_Name_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            // One change is swallowed per JustLoaded setting, after which edits count.
            if (!JustLoaded) {
                // Without a controller the name is still stored and CaptionChangedEvent still
                // fires, but nothing is marked dirty.
                if (Controller != null) {
                    Controller.RaisePageDirty(sender, e);
                }

                // Storing the text through ItemName runs the same HTML conversion and decoding as
                // any other assignment.
                this.ItemName = _Text_Box_Name.Text;
                RaiseCaptionChanged(sender, e);
            }
            else {
                JustLoaded = false;
            }
        }
        #endregion
        #region IPropertyChanged Support

        public event EventHandler<EventArgs> CaptionChangedEvent;

        public void RaiseCaptionChanged( object sender, EventArgs e ) {
            // Does nothing when no handler is subscribed.
            if( CaptionChangedEvent != null ) {
                CaptionChangedEvent( sender, e );
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void Notify( string propName ) {
            if( PropertyChanged != null ) {
                PropertyChanged( this, new PropertyChangedEventArgs( propName ) );
            }
        }
        #endregion
    }
}
