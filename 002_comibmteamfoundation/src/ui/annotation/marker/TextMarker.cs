/*
 * Acts as the editor margin object that MarginFactory builds. It wraps a MarkerElement and hands
 * it out as the WPF element to display, while this canvas itself only answers margin queries. The
 * margin is found by MarginName and reports the marker element's height and enabled state as its
 * size and enablement. After Dispose, its property getters throw ObjectDisposedException.
 */
namespace com.ibm.team.foundation.ui.annotation.marker
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Microsoft.VisualStudio.Text.Editor;

    /// <summary>
    /// Implementation of a text marker margin for Visual Studio 2010.
    /// </summary>
    internal class TextMarker : Canvas, IWpfTextViewMargin
    {
        /// <summary>
        /// Editor will find text markers from factory using this name.
        /// </summary>
        public const string MarginName = "IBM_RTC_AnnotationMargin";

        private IWpfTextView _textView;
        private bool _isDisposed;
        /// <summary>
        /// Created once in the constructor and returned as both VisualElement and
        /// GetMarginFrameworkElement; all mark drawing happens on it.
        /// </summary>
        private MarkerElement markerElement;

        /// <summary>
        /// Constructor for a new custom TextMarker.
        /// </summary>
        private TextMarker(IWpfTextViewHost textViewHost, IWpfTextViewMargin parentMargin, MarginFactory marginFactory)
        {
            // Only the text view is kept from the host; the parent margin is not stored.
            _textView = textViewHost.TextView;
            MarginProvider = marginFactory;
            var drawingVisual = new DrawingVisual();
            markerElement = new MarkerElement(_textView, drawingVisual);
        }

        public MarginFactory MarginProvider { get; private set; }

        public FrameworkElement VisualElement
        {
            get
            {
                ThrowIfDisposed();
                return markerElement;
            }
        }

        public double MarginSize
        {
            get
            {
                ThrowIfDisposed();
                // Size is the marker element's rendered ActualHeight, which stays 0 until WPF has
                // laid it out.
                return markerElement.ActualHeight;
            }
        }

        public bool Enabled
        {
            get
            {
                ThrowIfDisposed();
                return markerElement.IsEnabled;
            }
        }

        public MouseEventHandler HandleScroll { get; set; }

        /// <summary>
        /// Factory method for creating a new custom margin.
        /// </summary>
        public static TextMarker Create(IWpfTextViewHost textViewHost, IWpfTextViewMargin parentMargin, MarginFactory marginProvider)
        {
            // Returns null for a null host or parent margin; marginProvider is not checked.
            if (textViewHost == null || parentMargin == null)
            {
                return null;
            }

            return new TextMarker(textViewHost, parentMargin, marginProvider);
        }

        public FrameworkElement GetMarginFrameworkElement()
        {
            return markerElement;
        }

        public ITextViewMargin GetTextViewMargin(string marginName)
        {
            // Lookup by name: only MarginName yields this margin, and every other name yields
            // null.
            if (marginName != MarginName)
            {
                return null;
            }

            return this;
        }

        public void Dispose()
        {
            // Repeated calls do nothing. The first call disposes the marker element and sets the
            // flag that makes the property getters throw.
            if (!_isDisposed)
            {
                GC.SuppressFinalize(this);
                markerElement.Dispose();
                _isDisposed = true;
            }
        }

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
            {
                // The margin name serves as the disposed object's name in the exception.
                throw new ObjectDisposedException(MarginName);
            }
        }
    }
}
