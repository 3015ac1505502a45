using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using com.ibm.team.scm.common;

namespace com.ibm.team.foundation.annotation.marker
{
    /// <summary>
    /// Margin's canvas and visual definition including both size and content
    /// </summary>
    internal class TextMarker : Canvas, IWpfTextViewMargin
    {
        public const string MarginName = "IBM_RTC_AnnotationMargin";
        private IWpfTextView _textView;
        private bool _isDisposed;
        private MarkerElement markerElement;
        public MarginFactory MarginProvider { get; private set; }

        /// <summary>
        /// Creates a <see cref="TextMarker"/> for a given <see cref="IWpfTextView"/>.
        /// </summary>
        /// <param name="textViewHost">The <see cref="IWpfTextViewHost"/> for the text view</param>
        /// <param name="parentMargin">The parent margin for this element</param>
        /// <param name="marginFactory">The MarginFactory</param>
        private TextMarker(IWpfTextViewHost textViewHost, IWpfTextViewMargin parentMargin, MarginFactory marginFactory)
        {
            // Only the view is kept from the host; the parent margin is checked for null by Create
            // but never stored.
            this._textView = textViewHost.TextView;
            this.MarginProvider = marginFactory;

            // The drawing visual is owned by the marker element, which renders every marker into
            // it.
            DrawingVisual markCanvas = new DrawingVisual();
            // The visual element in which the margin will display
            this.markerElement = new MarkerElement(this._textView, markCanvas);

        }



        public System.Windows.FrameworkElement GetMarginFrameworkElement()
        {
            // The same element is returned by VisualElement, but this accessor skips the disposed
            // check so callers holding a disposed margin still get the element.
            return this.markerElement;
        }

        /*
        * This method should be needed as currently TextMarker is only created if the IWpfTextViewHost to use
        * is not null but it's maintained here in case TextMarker changes and supports valid views without
        * this marker
        */
        private void ThrowIfDisposed()
        {
            // Every public member except GetMarginFrameworkElement and GetTextViewMargin throws
            // once Dispose has run.
            if (this._isDisposed)
            {
                throw new ObjectDisposedException(MarginName);
            }
        }
        #region IWpfTextViewMargin Members

        /// <summary>
        /// Creates a <see cref="TextMarker"/> for a given <see cref="IWpfTextView"/>.
        /// </summary>
        /// <param name="textViewHost">The <see cref="IWpfTextViewHost"/> for the text view</param>
        /// <param name="parentMargin">The parent margin for this element</param>
        /// <param name="marginProvider">MarginFactoryProvider</param>
        /// <returns>A <see cref="TextMarker"/> properly initialized or null in case parameters are not valid</returns>
        public static TextMarker Create(IWpfTextViewHost textViewHost, IWpfTextViewMargin parentMargin, MarginFactory marginProvider)
        {
            // The factory already filters null arguments, so this guard only matters for direct
            // callers; marginProvider may still be null.
            if (textViewHost == null || parentMargin == null)
            {
                return null;
            }
            else
            {
                return new TextMarker(textViewHost, parentMargin, marginProvider);
            }




        }



        /// <summary>
        /// The <see cref="FrameworkElement"/> that implements the visual representation
        /// of the margin.
        /// </summary>
        public FrameworkElement VisualElement
        {
            // The marker element is the object which renders the margin.
            get
            {
                this.ThrowIfDisposed();
                return this.markerElement;
            }
        }

        /// <summary>
        /// The size of the margin, taken from the height of the marker element.
        /// </summary>
        public double MarginSize
        {
            get
            {
                this.ThrowIfDisposed();

                // The margin reports its height rather than its width as its size, so the value is
                // zero until WPF has laid the element out.
                return this.markerElement.ActualHeight;
            }
        }

        /// <summary>
        /// Is <see cref="TextMarker"/> enabled?
        /// </summary>
        public bool Enabled
        {
            // The IsEnabled C# property is inherited from FrameworkElement
            // and does not need to be explicitly defined.
            get
            {
                this.ThrowIfDisposed();
                return this.markerElement.IsEnabled;
            }
        }

        /// <summary>
        /// Returns an instance of <see cref="TextMarker"/> if
        /// <paramref name="marginName"/> matches the name of this margin, or
        /// null if it does not.
        /// </summary>
        /// <param name="marginName">The name of the margin requested</param>
        /// <returns>An instance of TextMarker or null</returns>
        public ITextViewMargin GetTextViewMargin(string marginName)
        {
            // Ordinal string comparison: the requested name must match MarginName exactly,
            // including case.
            return (marginName == TextMarker.MarginName) ? (ITextViewMargin)this : null;
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls are ignored, so the marker element is disposed at most once.
            if (!this._isDisposed)
            {
                GC.SuppressFinalize(this);
                this.markerElement.Dispose();
                this._isDisposed = true;
            }

        }

        #endregion
        public System.Windows.Input.MouseEventHandler HandleScroll
        {
            get;
            set;
        }


    }
}
