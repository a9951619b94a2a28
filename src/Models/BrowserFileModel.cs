namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// A file picked in the browser, read into memory.
/// </summary>
public class BrowserFileModel
{
    /// <summary>
    /// A unique id given when the file is read.
    /// </summary>
    public Guid Uid { get; set; }

    /// <summary>
    /// The file name.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The size in bytes.
    /// </summary>
    public long Size { get; set; }

    /// <summary>
    /// The MIME type.
    /// </summary>
    public string ContentType { get; set; } = string.Empty;

    /// <summary>
    /// The content.
    /// </summary>
    public byte[] Data { get; set; } = [];
}
