/*
 * Base view model that raises PropertyChanged through UpdateProperty, flags ChangesMade when a
 * change is announced, and gathers validation messages from an overridable indexer. Derived
 * classes set backing fields through UpdateProperty and override the indexer so that Error and
 * IsValid reflect their rules.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Linq;

namespace EvroNo.Client.ViewModels
{
    public abstract class ViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _displayName;
        private string _imageUrl;

        public string DisplayName
        {
            get { return _displayName; }
            set { this.UpdateProperty(ref _displayName, value, "DisplayName"); }
        }

        public string ImageUrl
        {
            get { return _imageUrl; }
            set { this.UpdateProperty(ref _imageUrl, value, "ImageUrl"); }
        }

        public Image Image
        {
            get
            {
                // A new Image and bitmap are built on every read, with ImageUrl taken as a
                // relative URI; a null or empty URL yields null.
                if (!String.IsNullOrEmpty(this.ImageUrl))
                    return new Image { Source = new BitmapImage(new Uri(this.ImageUrl, UriKind.Relative)) };

                return null;
            }
        }

        public Boolean ChangesMade { get; set; }

        #region Property Change

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            OnPropertyChanged(propertyName, true);
        }

        /// <summary>
        /// Passing false sends the notification without marking the model edited; ChangesMade is
        /// set here but never cleared here.
        /// </summary>
        protected void OnPropertyChanged(String propertyName, Boolean setChangesMade)
        {
            if (setChangesMade)
                this.ChangesMade = true;

            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Debugging and Testing Aids

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(String propertyName)
        {
            var property = TypeDescriptor.GetProperties(this)[propertyName];
        }

        #endregion

        #region UpdateProperty

        /// <summary>
        /// Equal values, by Object.Equals, return false and raise nothing, so reassigning the
        /// current value is not counted as a change.
        /// </summary>
        protected Boolean UpdateProperty<T>(ref T oldValue, T newValue, [CallerMemberName] String propertyName = null)
        {
            if (Object.Equals(oldValue, newValue))
                return false;

            oldValue = newValue;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// By default every property is valid; overrides return a non-empty message for an invalid
        /// name.
        /// </summary>
        public virtual String this[String columnName]
        {
            get { return String.Empty; }
        }

        public String Error
        {
            get
            {
                // Each public property name goes to the indexer; empty results are dropped and
                // duplicate messages appear once, one per line.
                var properties = this.GetType().GetProperties();

                var errors = properties.Select(property => this[property.Name])
                                       .Where(errorInfo => errorInfo != String.Empty)
                                       .ToList();

                return String.Join(Environment.NewLine, errors.Distinct().ToArray());
            }
        }

        public virtual Boolean IsValid
        {
            get { return String.IsNullOrWhiteSpace(this.Error); }
        }
        #endregion
    }
}
