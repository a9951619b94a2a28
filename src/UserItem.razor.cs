/*
 * Renders a Bootstrap list-group row with an optional left slot, an always-present center slot and
 * an optional right slot. The left and center areas forward clicks to OnClick, while the right
 * area does not. The pointer cursor and prevention of the default click action apply only when the
 * row is styled as an action and a handler is bound. Attributes that match no parameter are spread
 * onto the outer div.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ELDELIA.Blazor.Components.Resources;

namespace ELDELIA.Blazor.Components;
public class UserItem : ComponentBase
{
    private const string CssScope = "b-54ejatriej";

    [Parameter]
    public EventCallback OnClick { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object>? AdditionalAttributes { get; set; }

    [Parameter]
    public bool CssListGroupItemAction { get; set; }

    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    [Parameter]
    public RenderFragment? ChildContentLeft { get; set; }

    [Parameter]
    public RenderFragment? ChildContentCenter { get; set; }

    [Parameter]
    public RenderFragment? ChildContentRight { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Example: with CssListGroupItemAction true and CssClass "active", the class becomes
        // "list-group-item list-group-item-action active".
        builder.AddAttribute(1, "class", "list-group-item " + (CssListGroupItemAction ? "list-group-item-action" : string.Empty) + " " + CssClass);
        // These come after the class attribute, so a "class" entry in AdditionalAttributes
        // replaces the composed class, because the later attribute wins.
        builder.AddMultipleAttributes(2, AdditionalAttributes);
        builder.AddAttribute(3, CssScope);

        // Both conditions must hold. An action-styled row without a handler gets no pointer
        // cursor.
        bool clickable = CssListGroupItemAction && OnClick.HasDelegate;

        if (ChildContentLeft != null)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "left " + (clickable ? "cursor-pointer" : string.Empty));
            // The handler is attached even when the row is not clickable. Invoking an
            // EventCallback with no delegate does nothing.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddEventPreventDefaultAttribute(7, "onclick", clickable);
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, ChildContentLeft);
            builder.CloseElement();
        }

        // The center wrapper is always rendered, so it still takes clicks when ChildContentCenter
        // is null.
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "item " + (clickable ? "cursor-pointer" : string.Empty));
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        builder.AddEventPreventDefaultAttribute(13, "onclick", clickable);
        builder.AddAttribute(14, CssScope);
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "center");
        builder.AddAttribute(17, CssScope);

        if (ChildContentCenter != null)
        {
            builder.AddContent(18, ChildContentCenter);
        }

        builder.CloseElement();
        builder.CloseElement();

        if (ChildContentRight != null)
        {
            // The right slot sits outside the click-handling divs, so clicks on its content do not
            // raise OnClick.
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "right");
            builder.AddAttribute(21, CssScope);
            builder.AddContent(22, ChildContentRight);
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
