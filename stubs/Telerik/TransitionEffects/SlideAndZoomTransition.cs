// Stand-in for the Telerik WPF controls: SlideAndZoomTransition, the effect the client uses when
// screen changes are animated.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.TransitionControl;

namespace Telerik.Windows.Controls.TransitionEffects
{
    /// <summary>
    /// The new content slides in from the right while it zooms up to its full size.
    /// </summary>
    public class SlideAndZoomTransition : TransitionProvider
    {
        private static readonly Duration Duration = new Duration(TimeSpan.FromMilliseconds(300));

        internal override void Play(UIElement target)
        {
            var zoom = new ScaleTransform(0.8, 0.8);
            var slide = new TranslateTransform(target.RenderSize.Width / 4, 0);
            var transforms = new TransformGroup();
            transforms.Children.Add(zoom);
            transforms.Children.Add(slide);
            target.RenderTransformOrigin = new Point(0.5, 0.5);
            target.RenderTransform = transforms;

            slide.BeginAnimation(TranslateTransform.XProperty, Animation(0));
            zoom.BeginAnimation(ScaleTransform.ScaleXProperty, Animation(1));
            zoom.BeginAnimation(ScaleTransform.ScaleYProperty, Animation(1));
        }

        private static DoubleAnimation Animation(double to)
        {
            return new DoubleAnimation(to, Duration) { EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut } };
        }
    }
}
