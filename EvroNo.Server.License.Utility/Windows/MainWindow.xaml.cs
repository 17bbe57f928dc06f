/*
 * Wraps a WPF window behind IWindow, so callers holding only the interface can set its data
 * context, show, close and style it, and listen to its closing events; each interface member just
 * forwards to the window's own member of the same name.
 */
namespace EvroNo.Server.License.Utility.Windows
{
	using System.Windows;
	using EvroNo.Server.License.Utility.Interfaces;

    public partial class MainWindow : Window, IWindow
	{
		public MainWindow()
		{
			// Builds the controls declared in the window's XAML; the window is not usable before
			// this runs.
			this.InitializeComponent();
		}

		/// <summary>
		/// Being explicit, these members are reachable only through an IWindow reference.
		/// </summary>
		object IWindow.DataContext
		{
			get
			{
				return this.DataContext;
			}

			set
			{
				this.DataContext = value;
			}
		}

		System.Windows.Threading.Dispatcher IWindow.Dispatcher
		{
			get 
			{
				return this.Dispatcher;
			}
		}

		void IWindow.Show()
		{
			this.Show();
		}

		bool? IWindow.ShowDialog()
		{
			return this.ShowDialog();
		}

		void IWindow.Close()
		{
			this.Close();
		}

		/// <summary>
		/// Handlers added or removed here attach directly to the window's own event, so removal
		/// through either path undoes the other.
		/// </summary>
		event System.EventHandler IWindow.Closed
		{
			add
			{
				this.Closed += value;
			}

			remove
			{
				this.Closed -= value;
			}
		}

		event System.ComponentModel.CancelEventHandler IWindow.Closing
		{
			add
			{
				this.Closing += value;
			}

			remove
			{
				this.Closing -= value;
			}
		}

		WindowStyle IWindow.WindowStyle
		{
			get 
			{
				return this.WindowStyle;
			}

			set 
			{
				this.WindowStyle = value;
			}
		}

		Visibility IWindow.Visibility
		{
			get
			{
				return this.Visibility;
			}

			set
			{
				this.Visibility = value;
			}
		}

		WindowState IWindow.WindowState
		{
			get
			{
				return this.WindowState;
			}

			set
			{
				this.WindowState = value;
			}
		}

		bool IWindow.Topmost
		{
			get
			{
				return this.Topmost;
			}

			set
			{
				this.Topmost = value;
			}
		}

		bool IWindow.Activate()
		{
			return this.Activate();
		}
	}
}
