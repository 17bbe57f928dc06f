/*
 * Converts between metadata field definitions and the view models used to edit a document's tags.
 * CreateTagEditorViewModels builds one editor for each active field, choosing it by field type and
 * choice settings. Each editor starts from the document's stored value for that field, or from the
 * field default when there is none, and also gets range, length and required settings.
 * CreateDocumentMetadata turns editors back into one DocumentMetadata each, putting the value in
 * the property that matches the editor type and copying back the MetadataFieldId set on the
 * editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNo.Client.ViewModels;
using EvroNo.Common;
using EvroNo.Common.Model;

namespace EvroNo.Client.Helpers
{
    public class TagEditorHelper
    {
        /// <summary>
        /// Used for a new document: a null list of existing values makes every editor start from
        /// its field default.
        /// </summary>
        public static List<TagEditorViewModel> CreateTagEditorViewModels(IEnumerable<MetadataField> metadataFields)
        {
            return CreateTagEditorViewModels(metadataFields, null);
        }

        public static List<TagEditorViewModel> CreateTagEditorViewModels(IEnumerable<MetadataField> metadataFields, IEnumerable<DocumentMetadata> existingValues)
        {
            List<TagEditorViewModel> tagValueEditors = new List<TagEditorViewModel>();

            // Inactive fields get no editor, so they are also missing from any metadata later
            // built from these editors.
            foreach (MetadataField metadataField in metadataFields.Where(mf => mf.IsActive))
            {
                Guid tagfieldId = metadataField.MetadataFieldId;
                DocumentMetadata existingValue = null;
                if (existingValues != null)
                {
                    // Stored values are matched by field id; if several share an id, only the
                    // first is used.
                    existingValue = existingValues.FirstOrDefault(dm => dm.MetadataFieldId == tagfieldId);
                }

                TagEditorViewModel newValueEditor = null;
                switch (metadataField.FieldTypeEnum)
                {
                    // Every string editor chosen below is then cast to TagEditorStringViewModel to
                    // receive the stored string, or the field default when the document has none,
                    // and MaximumLength, where a missing length becomes 0.
                    case MetadataFieldTypes.String:
                        // With no choices the field gets a plain text editor; multiple choice gets
                        // a list of selectable items; single choice gets a fixed list when
                        // restricted, otherwise an editable one.
                        if (metadataField.Choices.Count > 0)
                        {
                            // Only an explicit true selects the multiple-choice editor.
                            if (metadataField.MultipleChoice == true)
                            {
                                // Choices are ordered by Sequence and all created unselected here.
                                newValueEditor = new TagEditorStringMultipleChoiceViewModel
                                {
                                    Choices = metadataField.Choices.OrderBy(c => c.Sequence).Select(c => new SelectableViewModel<string> { IsSelected = false, Item = c.Choice }).ToArray(),
                                    AllowFreeText = !metadataField.RestrictToChoices
                                };
                            }
                            else
                            {
                                if (metadataField.RestrictToChoices)
                                {
                                    // RestrictToChoices is true in this branch, so AllowFreeText
                                    // is always false; in the editable branch below it is always
                                    // true.
                                    newValueEditor = new TagEditorStringSingleChoiceViewModel
                                    {
                                        Choices = metadataField.Choices.OrderBy(c => c.Sequence).Select(c => c.Choice).ToArray(),
                                        AllowFreeText = !metadataField.RestrictToChoices
                                    };
                                }
                                else
                                {
                                    newValueEditor = new TagEditorStringSingleChoiceEditableViewModel
                                    {
                                        Choices = metadataField.Choices.OrderBy(c => c.Sequence).Select(c => c.Choice).ToArray(),
                                        AllowFreeText = !metadataField.RestrictToChoices
                                    };
                                }
                            }
                        }
                        else
                        {
                            newValueEditor = new TagEditorStringViewModel();
                        }
                        
                        ((TagEditorStringViewModel) newValueEditor).Value = (existingValue == null) ? metadataField.DefaultValue : existingValue.StringValue;
                        ((TagEditorStringViewModel) newValueEditor).MaximumLength = metadataField.MaximumLength.GetValueOrDefault();
                        break;
                    case MetadataFieldTypes.Boolean:
                        newValueEditor = new TagEditorBooleanViewModel();
                        // Conversion errors inside this try are swallowed and leave Value unset,
                        // so a malformed default does not stop the other fields from getting
                        // editors.
                        try
                        {
                            // A blank default means false; otherwise the default passes through
                            // Helper.Parse and Convert.ToBoolean. A stored row with a null
                            // BooleanValue also reads as false.
                            if (existingValue == null)
                            {
                                ((TagEditorBooleanViewModel) newValueEditor).Value = !String.IsNullOrWhiteSpace(metadataField.DefaultValue) && Convert.ToBoolean(Helper.Parse(metadataField.DefaultValue));
                            }
                            else
                            {
                                ((TagEditorBooleanViewModel) newValueEditor).Value = existingValue.BooleanValue.GetValueOrDefault();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    case MetadataFieldTypes.Integer:
                        // The bounds are converted outside the try, so a conversion failure there
                        // goes to the caller; a null bound converts to 0.
                        newValueEditor = new TagEditorIntegerViewModel { Minimum = Convert.ToInt64(metadataField.Minimum), Maximum = Convert.ToInt64(metadataField.Maximum) };
                        try
                        {
                            // A blank default gives 0, and so does a stored row with a null
                            // IntegerValue.
                            if (existingValue == null)
                            {
                                ((TagEditorIntegerViewModel) newValueEditor).Value = String.IsNullOrWhiteSpace(metadataField.DefaultValue) ? 0 : Convert.ToInt64(Helper.Parse(metadataField.DefaultValue));
                            }
                            else
                            {
                                ((TagEditorIntegerViewModel) newValueEditor).Value = existingValue.IntegerValue.GetValueOrDefault();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    case MetadataFieldTypes.Float:
                        // DecimalPlaces falls back to 0 when it is absent; the bounds follow the
                        // same rules as the integer case, using doubles.
                        newValueEditor = new TagEditorFloatViewModel { Minimum = Convert.ToDouble(metadataField.Minimum), Maximum = Convert.ToDouble(metadataField.Maximum), DecimalPlaces = metadataField.DecimalPlaces.GetValueOrDefault() };
                        try
                        {
                            if (existingValue == null)
                            {
                                ((TagEditorFloatViewModel) newValueEditor).Value = String.IsNullOrWhiteSpace(metadataField.DefaultValue) ? 0 : Convert.ToDouble(Helper.Parse(metadataField.DefaultValue));
                            }
                            else
                            {
                                ((TagEditorFloatViewModel) newValueEditor).Value = existingValue.FloatValue.GetValueOrDefault();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    case MetadataFieldTypes.DateTime:
                        // Convert.ToDateTime of null gives DateTime.MinValue, so a missing bound
                        // becomes the earliest possible date.
                        newValueEditor = new TagEditorDateTimeViewModel { Minimum = Convert.ToDateTime(metadataField.Minimum), Maximum = Convert.ToDateTime(metadataField.Maximum) };
                        try
                        {
                            // Unlike the numeric editors, a blank default or a stored null leaves
                            // the date empty instead of a zero value.
                            if (existingValue == null)
                            {
                                if (String.IsNullOrWhiteSpace(metadataField.DefaultValue))
                                {
                                    ((TagEditorDateTimeViewModel) newValueEditor).Value = null;
                                }
                                else
                                {
                                    ((TagEditorDateTimeViewModel) newValueEditor).Value = Convert.ToDateTime(Helper.Parse(metadataField.DefaultValue));
                                }
                            }
                            else
                            {
                                if (existingValue.DateTimeValue != null)
                                    ((TagEditorDateTimeViewModel) newValueEditor).Value = (DateTime) existingValue.DateTimeValue;
                                else
                                    ((TagEditorDateTimeViewModel) newValueEditor).Value = null;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                }

                // Field types without a case above leave the editor null, so those fields get no
                // editor.
                if (newValueEditor != null)
                {
                    newValueEditor.DisplayName = metadataField.MetadataFieldName;
                    newValueEditor.MetadataFieldId = metadataField.MetadataFieldId;
                    // Only an explicit true marks the field as required.
                    newValueEditor.IsRequired = (metadataField.IsRequired == true);

                    tagValueEditors.Add(newValueEditor);
                }
            }

            return tagValueEditors;
        }



        /// <summary>
        /// Editors are tested in order, and any type not listed is dropped; the choice editors,
        /// cast to TagEditorStringViewModel when built, pass the first check and write StringValue.
        /// </summary>
        public static List<DocumentMetadata> CreateDocumentMetadata(Guid documentId, IEnumerable<TagEditorViewModel> tagValueEditors)
        {
            List<DocumentMetadata> documentMetadata = new List<DocumentMetadata>();
            foreach (TagEditorViewModel tagValueEditor in tagValueEditors)
            {
                if (tagValueEditor is TagEditorStringViewModel)
                {
                    TagEditorStringViewModel vm = (TagEditorStringViewModel)tagValueEditor;
                    // Only the value property for the editor's type is set; the other value
                    // properties keep whatever DocumentMetadata starts with.
                    documentMetadata.Add(new DocumentMetadata { DocumentId = documentId, MetadataFieldId = vm.MetadataFieldId, StringValue = vm.Value });
                }
                else if (tagValueEditor is TagEditorDateTimeViewModel)
                {
                    TagEditorDateTimeViewModel vm = (TagEditorDateTimeViewModel)tagValueEditor;
                    documentMetadata.Add(new DocumentMetadata { DocumentId = documentId, MetadataFieldId = vm.MetadataFieldId, DateTimeValue = vm.Value });
                }
                else if (tagValueEditor is TagEditorBooleanViewModel)
                {
                    TagEditorBooleanViewModel vm = (TagEditorBooleanViewModel)tagValueEditor;
                    documentMetadata.Add(new DocumentMetadata { DocumentId = documentId, MetadataFieldId = vm.MetadataFieldId, BooleanValue = vm.Value });
                }
                else if (tagValueEditor is TagEditorIntegerViewModel)
                {
                    TagEditorIntegerViewModel vm = (TagEditorIntegerViewModel)tagValueEditor;
                    documentMetadata.Add(new DocumentMetadata { DocumentId = documentId, MetadataFieldId = vm.MetadataFieldId, IntegerValue = vm.Value });
                }
                else if (tagValueEditor is TagEditorFloatViewModel)
                {
                    TagEditorFloatViewModel vm = (TagEditorFloatViewModel)tagValueEditor;
                    documentMetadata.Add(new DocumentMetadata { DocumentId = documentId, MetadataFieldId = vm.MetadataFieldId, FloatValue = vm.Value });
                }
            }

            // The list follows the editors' order with one entry per recognized editor, and empty
            // input gives an empty list.
            return documentMetadata;
        }
    }
}
