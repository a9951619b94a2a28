namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// What the e-mail modal is opened for.
/// </summary>
public enum ChangeEmailModalModeEnums
{
    /// <summary>
    /// Change the e-mail address.
    /// </summary>
    Change,

    /// <summary>
    /// Validate the e-mail address.
    /// </summary>
    Validate,
}
