/*
 * Holds a text tag value with its length limit and free-text flag, derives text-box layout
 * settings from that limit, and validates the value through the column-name indexer.
 */
using EvroNo.Common;
using System.Windows;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class TagEditorStringViewModel : TagEditorViewModel
    {
        private string _value;
        public virtual string Value
        {
            get { return _value; }
            set { UpdateProperty(ref _value, value); }
        }

        private int _maximumLength;
        public int MaximumLength
        {
            get { return _maximumLength; }
            set { UpdateProperty(ref _maximumLength, value); }
        }

        private bool _allowFreeText;
        public bool AllowFreeText
        {
            get { return _allowFreeText; }
            set { UpdateProperty(ref _allowFreeText, value); }
        }

        /// <summary>
        /// The quotient MaximumLength / MaximumSingleLineTextBoxLength uses integer division and is
        /// capped at MinimumVisibleTextLines. For instance, if the single-line length were 50, a
        /// MaximumLength of 120 would give 2 lines.
        /// </summary>
        public int MinimumLines
        {
            get
            {
                int minimumLines = MaximumLength / Constants.MaximumSingleLineTextBoxLength;
                return minimumLines > Constants.MinimumVisibleTextLines ? Constants.MinimumVisibleTextLines : minimumLines;
            }
        }

        public int MaximumLines
        {
            get { return Constants.MaximumVisibleTextLines; }
        }

        /// <summary>
        /// Wrapping and AcceptsReturn share one threshold: a quotient of 0 or 1 means a single
        /// unwrapped line. A limit below twice the single-line length therefore never wraps.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get
            {
                int minimumLines = MaximumLength / Constants.MaximumSingleLineTextBoxLength;
                return minimumLines <= 1 ? TextWrapping.NoWrap : TextWrapping.Wrap;
            }
        }

        /// <summary>
        /// Gets whether the text edit control acceps carriage returns in the value
        /// </summary>
        public bool AcceptsReturn
        {
            get
            {
                int minimumLines = MaximumLength / Constants.MaximumSingleLineTextBoxLength;
                return minimumLines <= 1 ? false : true;
            }
        }

        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {

                    // Whitespace-only text counts as missing when required, and the length check
                    // skips it. The length check uses the raw string, so leading and trailing
                    // spaces count toward MaximumLength.
                    case "Value":
                        if (string.IsNullOrWhiteSpace(Value) && IsRequired)
                            return string.Format(ErrorMessages.MetadataFieldRequired, DisplayName);
                        if (!string.IsNullOrWhiteSpace(Value) && Value.Length > MaximumLength)
                            return string.Format(ErrorMessages.MetadataFieldTooLong, DisplayName, MaximumLength);
                        break;

                    default:
                        return base[columnName];
                }

                return string.Empty;
            }
        }
    }
}
