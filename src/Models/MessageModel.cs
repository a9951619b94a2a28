using System.Net;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using ELDELIA.Blazor.Components.Models.Enums;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// A message of a conversation, as seen by the current user.
/// </summary>
public class MessageModel
{
    private static readonly Regex _UrlRegex = new(@"https?://(?:(?!&(?:quot|lt|gt|#39);)\S)+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// The id of the message.
    /// </summary>
    public long MessageId { get; set; }

    /// <summary>
    /// The kind of message.
    /// </summary>
    public MessageTypeEnums Type { get; set; }

    /// <summary>
    /// The text of the message.
    /// </summary>
    public string Body { get; set; } = string.Empty;

    /// <summary>
    /// The user name of the sender.
    /// </summary>
    public string SenderUsername { get; set; } = string.Empty;

    /// <summary>
    /// True when the current user sent it.
    /// </summary>
    public bool IsFromMe { get; set; }

    /// <summary>
    /// When it was created.
    /// </summary>
    public DateTime DateCreated { get; set; }

    /// <summary>
    /// When it was sent, null while it is not.
    /// </summary>
    public DateTime? DateSent { get; set; }

    /// <summary>
    /// When it was received, null while it is not.
    /// </summary>
    public DateTime? DateReceived { get; set; }

    /// <summary>
    /// When it was read, null while it is not.
    /// </summary>
    public DateTime? DateRead { get; set; }

    /// <summary>
    /// The attached files.
    /// </summary>
    public List<AttachmentModel> Attachments { get; set; } = [];

    /// <summary>
    /// The body HTML-encoded, with its http(s) addresses made links: safe to render as markup.
    /// </summary>
    [JsonIgnore]
    public string BodyWithLink
        => _UrlRegex.Replace(WebUtility.HtmlEncode(Body ?? string.Empty),
                             m => $"<a href=\"{m.Value}\" target=\"_blank\" rel=\"noopener noreferrer\">{m.Value}</a>");

    /// <summary>
    /// What the message is for the current user: sent by them, and when they received and read it.
    /// </summary>
    public (bool IsFromMe, DateTime? DateReceived, DateTime? DateRead) GetMessageUserData()
        => (IsFromMe, DateReceived, DateRead);
}
