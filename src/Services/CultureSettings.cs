/*
 * One supported culture name, read by CultureService's second constructor.
 */
namespace ELDELIA.Blazor.Components.Services
{    
    public class CultureSettings
    {
        public string Name { get; set; } = string.Empty;
    }
}
