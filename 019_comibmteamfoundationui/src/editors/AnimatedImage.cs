using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using com.ibm.team.foundation.ui.resources;

namespace com.ibm.team.foundation.ui.editors
{
    /// <summary>
    /// A small busy indicator: the progress image, turning while shown. It starts hidden.
    /// </summary>
    public class AnimatedImage : Image
    {
        private readonly RotateTransform rotation = new RotateTransform();

        public AnimatedImage()
        {
            Source = UiUtilsImageCollection.GetImage("progress.gif");
            Width = 16;
            Height = 16;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotation;
            Visibility = Visibility.Collapsed;
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            DoubleAnimation turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever };
            rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
        }

        public void Hide()
        {
            rotation.BeginAnimation(RotateTransform.AngleProperty, null);
            Visibility = Visibility.Collapsed;
        }
    }
}
