using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace EvroNo.Server.License.Utility.ViewModels
{
    using System.ComponentModel;
    using System;
	
	public abstract class ViewModel : INotifyPropertyChanged
	{
        public string DisplayName { get; set; }
        public string ImageUrl { get; set; }

        public Image Image
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ImageUrl))
                {
                    // Each read builds a new Image control, so the result is never cached;
                    // ImageUrl is taken as a relative URI.
                    return new Image() { Source = new BitmapImage(new Uri(ImageUrl, UriKind.Relative)) };
                }

                return null;
            }
        }

        public bool ChangesMade { get; set; }

		// Conditionally broadcasts PropertyChanged for the subclass.
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(String propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		// Verifies if the subclasser has misspelled a given property name 
		// after the subclass has finished being constructed.
		//
		// Only runs during debug builds.

		[DebuggerStepThrough]
		[Conditional("DEBUG")]
		public void VerifyPropertyName(String propertyName)
		{
			// Verify that the property name matches a real, public, instance property on this object.
			if (TypeDescriptor.GetProperties(this)[propertyName] == null)
			{
				Debug.Fail("Invalid property name: " + propertyName);
			}
		}

        /// <summary>
        /// Returns false with no event and ChangesMade untouched when the values are equal;
        /// Object.Equals also copes with null on either side.
        /// </summary>
        protected bool UpdateProperty<T>(ref T oldValue, T newValue, String propertyName)
        {
            // check if property changes
            if (Object.Equals(oldValue, newValue))
                return false;

            oldValue = newValue;
            // Set before the event is raised, so handlers already see the pending edit; nothing
            // here resets it.
            this.ChangesMade = true;

            // raise event
            this.OnPropertyChanged(propertyName);
            return true;
        }
	}
}
