/*
 * Single-choice text tag editor that adds nothing to its base; only its type differs.
 */
namespace EvroNo.Client.ViewModels
{
    public class TagEditorStringSingleChoiceEditableViewModel : TagEditorStringSingleChoiceViewModel
    {
    }
}
