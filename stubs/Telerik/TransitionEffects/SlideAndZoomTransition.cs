// Stand-in for the Telerik WPF controls: SlideAndZoomTransition, the effect the client uses when
// screen changes are animated.
using Telerik.Windows.Controls.TransitionControl;

namespace Telerik.Windows.Controls.TransitionEffects
{
    /// <summary>
    /// The old content slides out and the new content zooms in.
    /// </summary>
    public class SlideAndZoomTransition : TransitionProvider
    {
    }
}
