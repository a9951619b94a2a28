/*
 * Renders a toast box whose behaviour is set through data-bs attributes, and shows, hides or
 * queries it through ToastInterop using a captured element reference. BuildRenderTree builds the
 * markup from helpers that share one builder. OpenTag leaves the outer div open and CloseTag
 * closes it, so those two must bracket the other helpers.
 */
using ELDELIA.Blazor.Components.Interops;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components;

public class Toast : ComponentBase
{
    //Private Field Start
    private ElementReference _Toast;
    //Private Field End

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        OpenTag(__builder);

        if (TitleContent != null)
            TitleContainer(__builder);

        ContentContainer(__builder);

        CloseTag(__builder);
    }

    #region Methods
    /// <summary>
    /// Uses _Toast, which is filled in only once the component has rendered, so these methods are
    /// meant for after the first render.
    /// </summary>
    public async Task ShowAsync()
        => await ToastInterop.ShowAsync(_Toast);

    public async Task HideAsync()
        => await ToastInterop.HideAsync(_Toast);

    public async Task<bool> IsShownAsync()
        => await ToastInterop.IsShownAsync(_Toast);
    #endregion

    #region Fragments
    [Parameter] public RenderFragment? TitleContent { get; set; }
    [Parameter] public RenderFragment? BodyContent { get; set; }
    #endregion

    #region DI
    [Inject] ToastInterop ToastInterop { get; set; } = default!;
    #endregion

    #region Parameters
    [Parameter] public bool AutoHide { get; set; } = true;
    [Parameter] public bool Animation { get; set; } = true;
    [Parameter] public bool IsCloseBtnVisible { get; set; } = true;
    [Parameter] public int Delay { get; set; } = 5000;
    [Parameter] public string CssClass { get; set; } = string.Empty;
    #endregion

    #region Template 
    private void OpenTag(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "toast " + CssClass);
        // bool.ToString gives True or False; lowering it gives the true/false strings written to
        // the attribute.
        __builder.AddAttribute(2, "data-bs-autohide", AutoHide.ToString().ToLower());
        __builder.AddAttribute(3, "data-bs-delay", Delay);
        __builder.AddAttribute(4, "data-bs-animation", Animation.ToString().ToLower());
        __builder.AddAttribute(5, "role", "alert");
        __builder.AddAttribute(6, "aria-live", "assertive");
        __builder.AddAttribute(7, "aria-atomic", "true");

        // The capture comes after all attributes and before any child element, as the builder
        // requires, and keeps _Toast pointing at the rendered div.
        __builder.AddElementReferenceCapture(8, (__value) => { _Toast = __value; });
    }

    private void TitleContainer(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(9, "div");
        __builder.AddAttribute(10, "class", "toast-header");

        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "class", "flex-grow-1 text-truncate");
        __builder.AddContent(13, TitleContent);
        __builder.CloseElement();

        // When a title is present the close button goes in the header. ContentContainer adds one
        // in the body only when there is no title, so at most one close button appears.
        if (IsCloseBtnVisible)
        {
            __builder.AddMarkupContent(14, "<div><button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"toast\" aria-label=\"Close\"></button></div>");
        }

        __builder.CloseElement(); // Close div header
    }

    private void ContentContainer(RenderTreeBuilder __builder)
    {
        // Sequence numbers continue from the header's (15 onward) because every helper writes into
        // the same tree.
        __builder.OpenElement(15, "div");
        __builder.AddAttribute(16, "class", "toast-body d-flex align-items-center");

        __builder.OpenElement(17, "div");
        __builder.AddAttribute(18, "class", "flex-grow-1");
        if (BodyContent != null)
            __builder.AddContent(19, BodyContent);

        __builder.CloseElement();

        // Close Icon
        if (IsCloseBtnVisible && TitleContent == null)
        {
            __builder.AddMarkupContent(20, "<div class=\"ms-1\"><button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"toast\" aria-label=\"Close\"></button></div>");
        }

        __builder.CloseElement(); // Close First Div
    }

    private void CloseTag(RenderTreeBuilder __builder)
    {
        __builder.CloseElement(); // Close Last Div
    }
    #endregion
}
