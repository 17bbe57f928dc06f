// Stand-in for the Telerik WPF controls: RadTransitionControl, the content control the client's
// main window shows its page in, playing the view model's Transition when the page changes.
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.TransitionControl;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A content control that plays its <see cref="Transition"/>, when it has one, on new content.
    /// </summary>
    public class RadTransitionControl : ContentControl
    {
        public static readonly DependencyProperty TransitionProperty =
            DependencyProperty.Register("Transition", typeof(TransitionProvider), typeof(RadTransitionControl));

        /// <summary>
        /// Gets or sets the effect played when the content changes; null shows the content at once.
        /// </summary>
        public TransitionProvider Transition
        {
            get { return (TransitionProvider)GetValue(TransitionProperty); }
            set { SetValue(TransitionProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (Transition != null)
            {
                Transition.Play(this);
            }
        }
    }
}
