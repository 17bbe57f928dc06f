/*
 * Edits one tag definition and keeps five type-specific editors. Refresh loads the server copy
 * unless the field is new, copies the common values, and picks the editor matching the field type.
 * It fills that editor from the string-stored default, minimum and maximum, and for string fields
 * loads the choices ordered by sequence. Save reverses this: it writes the selected editor back
 * into the wrapped model as strings and saves the field. For strings it then replaces the choice
 * list, and on success it refreshes the shared tag data set and returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvroNo.Client.Helpers;
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public partial class MetadataFieldViewModel : EditPageViewModel
    {
        #region Fields

        private readonly IApi _apiService;
        private readonly IWindowService _windowService;
        private readonly IApplicationData _applicationData;
        /// <summary>
        /// The model that the property setters write into and that Save sends to the server.
        /// </summary>
        private readonly MetadataField _metadataField;
        /// <summary>
        /// The order is fixed: 0 string, 1 date/time, 2 boolean, 3 integer, 4 float. Refresh
        /// reaches each editor by index and casts it, so this list and those indexes must change
        /// together.
        /// </summary>
        private readonly ObservableCollection<ViewModel> _fieldTypes;
        private ViewModel _selectedFieldType;
        private bool _canChangeFieldType;
        #endregion

        public MetadataFieldViewModel(MetadataField metadataField, IApplicationData applicationData, IApi apiService, IWindowService windowService)
        {
            _metadataField = metadataField;
            _applicationData = applicationData;
            _apiService = apiService;
            _windowService = windowService;
            // The separator appears twice, between Setup, Tags and the field's name.
            DisplayName = string.Format("Setup {0} Tags {0} {1}", Client.Constants.BreadcrumbSeparator, metadataField.MetadataFieldName);
            ImageUrl = "/Images/Medium/tag.png";

            #region  Add Toolbar items

            AddCancelToolbarItem();

            #endregion

            _fieldTypes = new ObservableCollection<ViewModel>
                             {
                                 new MetadataFieldStringViewModel(),
                                 new MetadataFieldDateTimeViewModel(),
                                 new MetadataFieldBooleanViewModel(),
                                 new MetadataFieldIntegerViewModel(),
                                 new MetadataFieldFloatViewModel()
                             };
        }

        #region Properties

        public Guid MetadataFieldId
        {
            get { return _metadataField.MetadataFieldId; }
        }


        /// <summary>
        /// The setter writes straight into the wrapped model, so no separate copy of the edited
        /// name exists.
        /// </summary>
        public string MetadataFieldName
        {
            get { return _metadataField.MetadataFieldName; }
            set
            {
                _metadataField.MetadataFieldName = value;
                OnPropertyChanged("MetadataFieldName");
            }
        }

        public bool IsActive
        {
            get { return _metadataField.IsActive; }
            set
            {
                _metadataField.IsActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public bool IsRequired
        {
            // A null flag on the model reads as false.
            get { return _metadataField.IsRequired ?? false; }
            set
            {
                _metadataField.IsRequired = value;
                OnPropertyChanged("IsRequired");
            }
        }

        public ObservableCollection<ViewModel> FieldTypes
        {
            get { return _fieldTypes; }
        }

        /// <summary>
        /// Refresh sets this to the editor matching the stored type, and Save chooses what to write
        /// by this value's runtime type.
        /// </summary>
        public ViewModel SelectedFieldType
        {
            get { return _selectedFieldType; }
            set { UpdateProperty(ref _selectedFieldType, value, "SelectedFieldType"); }
        }

        /// <summary>
        /// Refresh sets this true only for a field that is new.
        /// </summary>
        public bool CanChangeFieldType
        {
            get { return _canChangeFieldType; }
            set { UpdateProperty(ref _canChangeFieldType, value, "CanChangeFieldType"); }
        }

        /// <summary>
        /// The same constant is used as the string editor's maximum length when the model has none.
        /// </summary>
        public double MaximumStringLength
        {
            get { return Constants.MetadataMaximumStringLength; }
        }
        #endregion

        #region Overrides

        protected override void Refresh()
        {
            // A new tag has nothing on the server yet, so its own unsaved model is shown instead
            // of fetching one, as it is when the fetch fails.
            MetadataField metadataField = _metadataField.IsNew
                                 ? _metadataField
                                 : ApiHelper.MakeCall("Get Tag", () => _apiService.GetMetadataField(_applicationData.SessionId, _metadataField.MetadataFieldId)) ?? _metadataField;

            // These assignments go through this class's setters, so fetched values overwrite the
            // wrapped model and raise change notifications.
            IsActive = metadataField.IsActive;
            MetadataFieldName = metadataField.MetadataFieldName;
            IsRequired = metadataField.IsRequired ?? false;
            // The field type can be picked only before the field's first save.
            CanChangeFieldType = metadataField.IsNew;

            ViewModel viewModel;

            switch (metadataField.FieldTypeEnum)
            {
                case MetadataFieldTypes.DateTime:
                    // Index 1 must be the date/time editor, matching the list built in the
                    // constructor.
                    var dateTimeField = (MetadataFieldDateTimeViewModel)_fieldTypes[1];

                    DateTime defaultValue;

                    // A blank default leaves HasDefaultValue as it already was. A non-blank
                    // default that does not parse as a date, such as "abc", clears it.
                    if (!string.IsNullOrWhiteSpace(metadataField.DefaultValue))
                    {
                        //try to parse the default value, if it fails we do not have a default
                        if (DateTime.TryParse(metadataField.DefaultValue, out defaultValue))
                        {
                            dateTimeField.HasDefaultValue = true;
                            dateTimeField.DefaultValue = defaultValue;
                        }
                        else
                            dateTimeField.HasDefaultValue = false;
                    }

                    // A blank or unparsable bound leaves the editor's current bound in place.
                    if (!string.IsNullOrWhiteSpace(metadataField.Minimum))
                        if (DateTime.TryParse(metadataField.Minimum, out defaultValue))
                            dateTimeField.MinimumValue = defaultValue;

                    if (!string.IsNullOrWhiteSpace(metadataField.Maximum))
                        if (DateTime.TryParse(metadataField.Maximum, out defaultValue))
                            dateTimeField.MaximumValue = defaultValue;

                    viewModel = dateTimeField;
                    break;

                case MetadataFieldTypes.Boolean:
                    var booleanField = (MetadataFieldBooleanViewModel)_fieldTypes[2];
                    bool booleanValue;
                    // When parsing fails, including on null, booleanValue is false, so a missing
                    // or unreadable default becomes false.
                    Boolean.TryParse(metadataField.DefaultValue, out booleanValue);
                    booleanField.DefaultValue = booleanValue;
                    viewModel = booleanField;
                    break;

                case MetadataFieldTypes.Integer:
                    var integerField = (MetadataFieldIntegerViewModel)_fieldTypes[3];

                    // Values are parsed as double and then truncated toward zero, so "12.7" gives
                    // 12 and "-3.9" gives -3.
                    double integerValue;
                    if (!string.IsNullOrWhiteSpace(metadataField.DefaultValue))
                        if (Double.TryParse(metadataField.DefaultValue, out integerValue))
                            integerField.DefaultValue = (long)integerValue;

                    if (!string.IsNullOrWhiteSpace(metadataField.Minimum))
                        if (Double.TryParse(metadataField.Minimum, out integerValue))
                            integerField.MinimumValue = (long)integerValue;

                    if (!string.IsNullOrWhiteSpace(metadataField.Maximum))
                        if (Double.TryParse(metadataField.Maximum, out integerValue))
                            integerField.MaximumValue = (long)integerValue;

                    viewModel = integerField;
                    break;

                case MetadataFieldTypes.Float:
                    var floatField = (MetadataFieldFloatViewModel)_fieldTypes[4];

                    double floatValue;
                    if (!string.IsNullOrWhiteSpace(metadataField.DefaultValue))
                        if (Double.TryParse(metadataField.DefaultValue, out floatValue))
                            floatField.DefaultValue = floatValue;

                    if (!string.IsNullOrWhiteSpace(metadataField.Minimum))
                        if (Double.TryParse(metadataField.Minimum, out floatValue))
                            floatField.MinimumValue = floatValue;

                    if (!string.IsNullOrWhiteSpace(metadataField.Maximum))
                        if (Double.TryParse(metadataField.Maximum, out floatValue))
                            floatField.MaximumValue = floatValue;

                    // A field with no decimal places stored gets 0.
                    floatField.DecimalPlaces = metadataField.DecimalPlaces ?? 0;

                    viewModel = floatField;
                    break;

                // Any other type, String included, uses the string editor at index 0.
                default:
                    var stringField = (MetadataFieldStringViewModel)_fieldTypes[0];
                    stringField.DefaultValue = metadataField.DefaultValue;
                    stringField.IsMultipleChoice = metadataField.MultipleChoice ?? false;
                    stringField.IsRestrictedToChoices = metadataField.RestrictToChoices;
                    // With no stored length, the editor gets the global maximum string length.
                    stringField.MaximumLength = metadataField.MaximumLength ?? Constants.MetadataMaximumStringLength;

                    // A new field has no stored choices to fetch. If the call returns null, the
                    // editor keeps whatever choices it already held.
                    if (!metadataField.IsNew)
                    {
                        var choices = ApiHelper.MakeCall("Get Tag Choices", () => _apiService.GetMetadataFieldChoices(_applicationData.SessionId, metadataField.MetadataFieldId));
                        if (choices != null)
                        {
                            // Choices are ordered by Sequence. Save numbers them from 1 in list
                            // order, so the order survives a save and reload.
                            IEnumerable<string> sortedChoices = choices.OrderBy(c => c.Sequence).Select(c => c.Choice);
                            stringField.Choices = new ObservableCollection<string>(sortedChoices);
                        }
                    }

                    viewModel = stringField;
                    break;
            }

            // Setting the values above would otherwise count as edits on the editor.
            viewModel.ChangesMade = false;
            // Every property change on the editor assigns this page's ChangesMade, which CanSave
            // requires. Most properties assign true; SelectedChoice and NewChoice assign false.
            viewModel.PropertyChanged += (sender, args) => ChangesMade = !(args.PropertyName == "SelectedChoice" || args.PropertyName == "NewChoice");

            SelectedFieldType = viewModel;
        }

        /// <summary>
        /// Saving needs an edit, and both this page and the selected editor must pass validation.
        /// </summary>
        protected override bool CanSave()
        {
            return ChangesMade && IsValid && SelectedFieldType.IsValid;
        }

        /// <summary>
        /// Returns whether the server accepted the save; on failure a warning shows the server's
        /// message and the page stays open.
        /// </summary>
        protected override bool Save()
        {
            //convert the view models into our model
            if (!IsValid || !SelectedFieldType.IsValid)
                return false;

            MetadataFieldStringViewModel stringField;
            MetadataFieldDateTimeViewModel dateTimeField;
            MetadataFieldBooleanViewModel booleanField;
            MetadataFieldIntegerViewModel integerField;
            MetadataFieldFloatViewModel floatField;

            // The cases compare class names as strings, so a renamed editor class would match no
            // case and the model's type-specific values would stay unchanged.
            switch (SelectedFieldType.GetType().Name)
            {
                case "MetadataFieldStringViewModel":
                    stringField = (MetadataFieldStringViewModel)SelectedFieldType;
                    _metadataField.MaximumLength = stringField.MaximumLength;
                    _metadataField.MultipleChoice = stringField.IsMultipleChoice;
                    _metadataField.RestrictToChoices = stringField.IsRestrictedToChoices;
                    _metadataField.DefaultValue = stringField.DefaultValue;
                    _metadataField.FieldTypeEnum = MetadataFieldTypes.String;
                    break;

                case "MetadataFieldDateTimeViewModel":
                    dateTimeField = (MetadataFieldDateTimeViewModel)SelectedFieldType;
                    // With no default, an empty string is stored. Dates are written with
                    // DateTime.ToString and read back in Refresh with DateTime.TryParse.
                    _metadataField.DefaultValue = (dateTimeField.HasDefaultValue) ? dateTimeField.DefaultValue.ToString() : string.Empty;
                    _metadataField.Minimum = dateTimeField.MinimumValue.ToString();
                    _metadataField.Maximum = dateTimeField.MaximumValue.ToString();
                    _metadataField.FieldTypeEnum = MetadataFieldTypes.DateTime;
                    break;

                case "MetadataFieldBooleanViewModel":
                    booleanField = (MetadataFieldBooleanViewModel)SelectedFieldType;
                    _metadataField.DefaultValue = booleanField.DefaultValue.ToString();
                    _metadataField.FieldTypeEnum = MetadataFieldTypes.Boolean;
                    break;

                case "MetadataFieldIntegerViewModel":
                    integerField = (MetadataFieldIntegerViewModel)SelectedFieldType;
                    // Integers are stored as strings; Refresh reads them back through a double
                    // parse.
                    _metadataField.DefaultValue = integerField.DefaultValue.ToString();
                    _metadataField.Minimum = integerField.MinimumValue.ToString();
                    _metadataField.Maximum = integerField.MaximumValue.ToString();
                    _metadataField.FieldTypeEnum = MetadataFieldTypes.Integer;
                    break;

                case "MetadataFieldFloatViewModel":
                    floatField = (MetadataFieldFloatViewModel)SelectedFieldType;
                    _metadataField.DefaultValue = floatField.DefaultValue.ToString();
                    _metadataField.Minimum = floatField.MinimumValue.ToString();
                    _metadataField.Maximum = floatField.MaximumValue.ToString();
                    _metadataField.DecimalPlaces = floatField.DecimalPlaces;
                    _metadataField.FieldTypeEnum = MetadataFieldTypes.Float;
                    break;
            }

            // Returns a result whose WasSuccessful and Message decide what happens below.
            var result = _apiService.SaveMetadataField(_applicationData.SessionId, _metadataField);


            //Save choices if string data type
            if (result.WasSuccessful && _metadataField.FieldTypeEnum == MetadataFieldTypes.String)
            {
                // The counter is captured by the lambda and advances as ToList enumerates, so
                // choices "a", "b", "c" get sequences 1, 2 and 3.
                int sequence = 1;
                stringField = (MetadataFieldStringViewModel)SelectedFieldType;

                List<MetadataFieldChoice> choices = stringField.Choices.Select(choice => new MetadataFieldChoice
                {
                    MetadataFieldId = _metadataField.MetadataFieldId,
                    Sequence = sequence++,
                    Choice = choice
                }).ToList();


                // This replaces the earlier result, so for a string field the outcome reported
                // below is that of the choice save.
                result = _apiService.SetMetadataFieldChoices(_applicationData.SessionId, _metadataField.MetadataFieldId, choices);
            }

            if (result.WasSuccessful)
            {
                // Other views reading the shared tag data set see the change; the page then goes
                // back to the previous page.
                _applicationData.RefreshDataSets(DataSets.MetadataFields, _apiService);
                OnShowLastPage();
            }
            else
                _windowService.ShowMessage(result.Message, "Save Tag", GenericMessageBoxButton.Ok, GenericMessageBoxIcon.Warning);

            return result.WasSuccessful;
        }

        /// <summary>
        /// Errors for this page's properties come from the wrapped model's own indexer, which
        /// receives the same property name.
        /// </summary>
        public override string this[string columnName]
        {
            // this is the indexer that the ValidationBehaviour will get the property name from
            get { return _metadataField[columnName]; }
        }
        #endregion
    }
}
