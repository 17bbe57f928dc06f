using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// Base class of the stored models: property change notification, validation through the
    /// indexer that each model overrides, and the IsNew flag.
    /// </summary>
    public abstract class BusinessObject : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets a flag indicating if the object has not been stored yet.
        /// </summary>
        /// <value>If <c>true</c>, the object is new.</value>
        public bool IsNew { get; set; }

        /// <summary>
        /// Gets the validation message for a property; empty when the value is valid.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The validation message.</returns>
        public virtual string this[string propertyName]
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the validation messages of every property, one a line; empty when all are valid.
        /// </summary>
        /// <value>The validation messages.</value>
        public string Error
        {
            get
            {
                var messages = GetType().GetProperties()
                    .Where(p => p.GetIndexParameters().Length == 0)
                    .Select(p => this[p.Name])
                    .Where(m => !string.IsNullOrEmpty(m));
                return string.Join("\n", messages.Distinct().ToArray());
            }
        }

        /// <summary>
        /// Gets a flag indicating if every property is valid.
        /// </summary>
        /// <value>If <c>true</c>, the object is valid.</value>
        public bool IsValid
        {
            get { return string.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Sets a backing field and raises PropertyChanged when the value changes.
        /// </summary>
        /// <param name="field">The backing field.</param>
        /// <param name="value">The new value.</param>
        /// <param name="propertyName">The property name.</param>
        protected void UpdateField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
