// Stand-in for the Telerik WPF controls: TransitionProvider, the base of the effects that animate
// a change of content (the client's MainViewModel.Transition holds one, or null for none).
using System.Windows;

namespace Telerik.Windows.Controls.TransitionControl
{
    /// <summary>
    /// An effect shown when a transition control's content changes.
    /// </summary>
    public abstract class TransitionProvider
    {
        /// <summary>
        /// Plays the effect on the element that shows the new content.
        /// </summary>
        internal abstract void Play(UIElement target);
    }
}
