namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// A file attached to a message.
/// </summary>
public class AttachmentModel
{
    /// <summary>
    /// The id of the attachment, 0 while it is being uploaded.
    /// </summary>
    public long AttachmentId { get; set; }

    /// <summary>
    /// The MIME type.
    /// </summary>
    public string Type { get; set; } = string.Empty;

    /// <summary>
    /// The size in bytes.
    /// </summary>
    public long Size { get; set; }

    /// <summary>
    /// JSON metadata, e.g. {"Width":640,"Height":480} for a picture.
    /// </summary>
    public string Metadata { get; set; } = string.Empty;

    /// <summary>
    /// The URL of the attachment under a base URL, e.g. "/Attachment/Download" gives "/Attachment/Download/12".
    /// </summary>
    public string GetUrl(string baseUrl)
        => $"{(baseUrl ?? string.Empty).TrimEnd('/')}/{AttachmentId}";
}
