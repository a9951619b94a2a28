/*
 * Renders a status div whose visible look comes from the class list built by Classes, with a
 * visually hidden loading text for screen readers.
 */
using ELDELIA.Blazor.Components.Models.Attributes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components;

public class Spinner : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", Classes);
        // Under Blazor's last-wins rule, a "class" passed among the unmatched attributes replaces
        // Classes, while the role added next always overrides a supplied role.
        builder.AddMultipleAttributes(2, AdditionalAttributes);
        builder.AddAttribute(3, "role", "status");
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "visually-hidden");
        builder.AddContent(6, Resources.SpinnerResx.Loading);
        builder.CloseElement();
        builder.CloseElement();
    }

    [Parameter]
    public SpinnerType Type { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    [Parameter]
    public string CssClass { get; set; }

    private string Classes
    {
        get
        {
            // Splits CssClass on spaces, adds the classes GetCssClasses returns for Type, and
            // drops duplicates while keeping first-seen order. For example, "me-2  me-2" becomes
            // the single class "me-2" plus the type's classes.
            var temp = CssClass?.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList() ?? new List<string>();
            temp.AddRange(CssClassAttribute.GetCssClasses(Type));
            temp = temp.Distinct().ToList();
            return string.Join(' ', temp);
        }
    }
}
