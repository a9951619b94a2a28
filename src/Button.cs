/*
 * Renders a button element from its parameters, with the captured extra attributes and the click
 * callback on it, then a small Spinner while IsLoading is true, then the child content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ELDELIA.Blazor.Components;

/// <summary>
/// A button that shows a small <see cref="Spinner"/> before its content while it is loading
/// </summary>
public class Button : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", Type);
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "disabled", Disabled);
        // Added after type and class, so a captured attribute of the same name replaces them. The
        // onclick at 5 comes later still and wins over a captured onclick.
        builder.AddMultipleAttributes(4, AdditionalAttributes);
        builder.AddAttribute(5, "onclick", OnClick);
        if (IsLoading)
        {
            builder.OpenComponent<Spinner>(6);
            builder.AddComponentParameter(7, "CssClass", "spinner-border-sm me-1");
            builder.CloseComponent();
        }
        builder.AddContent(8, ChildContent);
        builder.CloseElement();
    }

    [Parameter]
    public string Type { get; set; } = "button";

    [Parameter]
    public string? CssClass { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool IsLoading { get; set; }

    [Parameter]
    public EventCallback<MouseEventArgs> OnClick { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }
}
