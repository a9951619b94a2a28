namespace ELDELIA.Blazor.Components.Models.Enums;

/// <summary>
/// The kinds of message of a conversation.
/// </summary>
public enum MessageTypeEnums
{
    /// <summary>
    /// A text message, with or without attachments.
    /// </summary>
    Text,

    /// <summary>
    /// A request to see the private pictures of the receiver.
    /// </summary>
    PrivatePictureAccess,

    /// <summary>
    /// The receiver allowed the access to the private pictures.
    /// </summary>
    PrivatePictureAccessConfirm,
}
