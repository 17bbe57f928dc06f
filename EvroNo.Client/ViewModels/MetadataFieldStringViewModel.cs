/*
 * Backs an editor for a text metadata field: a default value, a maximum length, a multiple-choice
 * flag, a restrict-to-choices flag and an ordered list of choices that the user can edit. Four
 * relay commands add, remove and reorder choices, and each has a can-execute check on NewChoice or
 * SelectedChoice. Every change that can affect whether the default is valid announces DefaultValue
 * again. The indexer then checks the default against the current flags, the length limit and the
 * choices.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EvroNo.Client.Commands;
using EvroNo.Common;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class MetadataFieldStringViewModel
        : ViewModel
    {
        public MetadataFieldStringViewModel()
        {
            DisplayName = "Text";
            // Choices starts as an empty collection, so the commands and the indexer can call
            // Contains and IndexOf on it from the start.
            _choices = new ObservableCollection<string>();

            AddChoiceCommand = new RelayCommand(AddChoice, CanAddChoice);
            RemoveChoiceCommand = new RelayCommand(RemoveChoice, CanRemoveChoice);
            MoveChoiceUpCommand = new RelayCommand(MoveChoiceUp, CanMoveChoiceUp);
            MoveChoiceDownCommand = new RelayCommand(MoveChoiceDown, CanMoveChoiceDown);
        }

        public ICommand AddChoiceCommand { get; private set; }

        public ICommand RemoveChoiceCommand { get; private set; }

        public ICommand MoveChoiceUpCommand { get; private set; }

        public ICommand MoveChoiceDownCommand { get; private set; }

        private string _defaultValue;
        public string DefaultValue
        {
            get { return _defaultValue; }
            set { UpdateProperty(ref _defaultValue, value, "DefaultValue"); }
        }

        private int _maximumLength;
        public int MaximumLength
        {
            get { return _maximumLength; }
            set
            {
                if(UpdateProperty(ref _maximumLength, value, "MaximumLength"))
                {
                    OnPropertyChanged("DefaultValue");
                }
            }
        }

        /// <summary>
        /// The upper limit for MaximumLength comes from a shared constant and is exposed as a
        /// double.
        /// </summary>
        public double MaximumStringLength
        {
            get { return Constants.MetadataMaximumStringLength; }
        }

        private bool _isMultipleChoice;
        public bool IsMultipleChoice
        {
            get { return _isMultipleChoice; }
            set
            {
                if(UpdateProperty(ref _isMultipleChoice, value, "IsMultipleChoice"))
                {
                    OnPropertyChanged("DefaultValue");
                }
            }            
        }

        private bool _isRestrictedToChoices;
        public bool IsRestrictedToChoices
        {
            get { return _isRestrictedToChoices; }
            set
            {
                if(UpdateProperty(ref _isRestrictedToChoices, value, "IsRestrictedToChoices"))
                {
                    OnPropertyChanged("DefaultValue");
                } 
            }            
        }

        private ObservableCollection<string> _choices;
        public ObservableCollection<string> Choices
        {
            get { return _choices; }
            set { UpdateProperty(ref _choices, value, "Choices"); }
        }

        private string _selectedChoice;
        public string SelectedChoice
        {
            get { return _selectedChoice; }
            set { UpdateProperty(ref _selectedChoice, value, "SelectedChoice"); }
        }

        private string _newChoice;
        public string NewChoice
        {
            get { return _newChoice; }
            set { UpdateProperty(ref _newChoice, value, "NewChoice"); }
        }

        #region Choice Commands
        /// <summary>
        /// Blank or whitespace-only entries are refused, and so are exact duplicates. The default
        /// string comparison is ordinal and case-sensitive, so 'Red' and 'red' can both be added.
        /// </summary>
        private bool CanAddChoice(object parameter)
        {
            return (!string.IsNullOrWhiteSpace(NewChoice) && !Choices.Contains(NewChoice));
        }

        /// <summary>
        /// Only the blank check is repeated here; the duplicate check exists only in CanAddChoice.
        /// Adding a choice announces DefaultValue, because a default restricted to choices can
        /// become valid.
        /// </summary>
        private void AddChoice(object parameter)
        {
            if(string.IsNullOrWhiteSpace(NewChoice))
            {
                return;
            }

            Choices.Add(NewChoice);
            OnPropertyChanged("Choices");
            OnPropertyChanged("DefaultValue");
        }

        private bool CanRemoveChoice(object parameter)
        {
            return SelectedChoice != null;
        }

        /// <summary>
        /// Removing a choice can make a restricted default invalid, which is why DefaultValue is
        /// announced afterwards.
        /// </summary>
        private void RemoveChoice(object parameter)
        {
            if(SelectedChoice == null)
            {
                return;
            }

            Choices.Remove(SelectedChoice);
            OnPropertyChanged("Choices");
            OnPropertyChanged("DefaultValue");
        }

        /// <summary>
        /// IndexOf returns -1 when SelectedChoice is null or not in the list, so both the first
        /// item and an empty selection disable moving up.
        /// </summary>
        private bool CanMoveChoiceUp(object parameter)
        {
            return Choices.IndexOf(SelectedChoice) > 0;
        }

        private void MoveChoiceUp(object parameter)
        {
            // The selection is kept in a local, so the value put back does not depend on
            // SelectedChoice after the Remove. With choices a, b, c and c selected at index 2: c
            // is removed, inserted again at index 1 to give a, c, b, and selected again.
            var selectedChoice = SelectedChoice;
            var index = Choices.IndexOf(SelectedChoice);

            if(index <= 0)
            {
                return;
            }

            Choices.Remove(SelectedChoice);
            Choices.Insert(index - 1, selectedChoice);
            SelectedChoice = Choices[index - 1];
            OnPropertyChanged("Choices");
        }

        private bool CanMoveChoiceDown(object parameter)
        {
            // The null test is needed because IndexOf(null) returns -1. That is below Count - 1,
            // so without the test the command would be enabled with nothing selected.
            return SelectedChoice != null && Choices.IndexOf(SelectedChoice) < (Choices.Count - 1);
        }

        private void MoveChoiceDown(object parameter)
        {
            var selectedChoice = SelectedChoice;
            // With a, b, c and a selected at index 0: a is removed, inserted again at index 1 to
            // give b, a, c, and selected again at that index.
            var index = Choices.IndexOf(SelectedChoice);

            if(index >= (Choices.Count - 1))
            {
                return;
            }

            Choices.Remove(SelectedChoice);
            Choices.Insert(index + 1, selectedChoice);
            SelectedChoice = Choices[index + 1];
            OnPropertyChanged("Choices");
        }
        #endregion

        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DefaultValue":
                        // The checks run in order, and the message of the first one that fails is
                        // returned. First, several values are refused when IsMultipleChoice is
                        // false. Next, any value longer than MaximumLength fails. Last, when
                        // IsRestrictedToChoices is set, any value not in Choices fails. For
                        // example, a default that splits into two values on a single-choice field
                        // reports the single-value error, even if it would also fail the other two
                        // checks.
                        var defaultValues = Helper.SplitMetadataValues(DefaultValue);
                        if(defaultValues.Length > 1 && !IsMultipleChoice)
                        {
                            return "Invalid Default value. Must contain a single value.";
                        }

                        if(defaultValues.Any(v => v.Length > MaximumLength))
                        {
                            return "Invalid Default value. Must be shorter or equal than Maximum Length.";
                        }

                        if(IsRestrictedToChoices && defaultValues.Any(v => !Choices.Contains(v)))
                        {
                            return "Invalid Default value. Must exist in choices.";
                        }

                        return string.Empty;
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
