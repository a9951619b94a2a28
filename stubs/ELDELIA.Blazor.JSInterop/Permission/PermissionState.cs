// Stand-in for the maker's ELDELIA.Blazor.JSInterop package, which no registry serves: only the members the library calls.
namespace ELDELIA.Blazor.JSInterop.Permission;

/// <summary>
/// The states of the browser's Permissions API ("granted", "denied", "prompt")
/// </summary>
public enum PermissionState
{
    Granted,
    Denied,
    Prompt
}
