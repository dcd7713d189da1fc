namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// Identifies a property editor button: the property sheet's Accept, Apply and Cancel, and the
    /// wizard's Back, Next, Finish and Cancel.
    /// </summary>
    public enum PropertyEditorButtonId
    {
        Accept,
        Apply,
        Cancel,
        Back,
        Next,
        Finish,
    }
}
