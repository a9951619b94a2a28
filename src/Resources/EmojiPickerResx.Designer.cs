using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace ELDELIA.Blazor.Components.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
public class EmojiPickerResx
{
    #region Private Fields

    private static CultureInfo resourceCulture;

    private static ResourceManager resourceMan;

    #endregion Private Fields

    #region Internal Constructors

    internal EmojiPickerResx()
    {
    }

    #endregion Internal Constructors

    #region Public Properties

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan is null)
            {
                var temp = new ResourceManager("ELDELIA.Blazor.Components.Resources.EmojiPickerResx", typeof(EmojiPickerResx).Assembly);
                resourceMan = temp;
            }

            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static CultureInfo Culture
    {
        get => resourceCulture;
        set => resourceCulture = value;
    }

    public static string Activities => ResourceManager.GetString("Activities", resourceCulture);

    public static string Animals___Nature => ResourceManager.GetString("Animals & Nature", resourceCulture);

    public static string Flags => ResourceManager.GetString("Flags", resourceCulture);

    public static string Food___Drink => ResourceManager.GetString("Food & Drink", resourceCulture);

    public static string Objects => ResourceManager.GetString("Objects", resourceCulture);

    public static string People___Body => ResourceManager.GetString("People & Body", resourceCulture);

    public static string Recent => ResourceManager.GetString("Recent", resourceCulture);

    public static string Smileys___Emotion => ResourceManager.GetString("Smileys & Emotion", resourceCulture);

    public static string Symbols => ResourceManager.GetString("Symbols", resourceCulture);

    public static string Travel___Places => ResourceManager.GetString("Travel & Places", resourceCulture);

    #endregion Public Properties
}
