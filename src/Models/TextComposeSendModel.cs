namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// What the text composer sends: the text and the attached files.
/// </summary>
public class TextComposeSendModel
{
    /// <summary>
    /// The text of the message.
    /// </summary>
    public string Text { get; set; } = string.Empty;

    /// <summary>
    /// The attached files.
    /// </summary>
    public List<BrowserFileModel> Attachments { get; set; } = [];
}
