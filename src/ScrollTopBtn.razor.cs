/*
 * Renders a button that scrolls the page back to the top and shows itself only past a scroll
 * threshold. On first render it hands a .NET reference and VisibleAtY to ScrollTopBtnInterop,
 * which keeps a JS instance that calls OnVisibilityChanged. A click scrolls through the interop
 * with the chosen behavior and then raises OnClick. Disposal tears down the JS instance and
 * releases the .NET reference.
 */
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Models.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components;

public partial class ScrollTopBtn : ComponentBase, IAsyncDisposable
{
    [Inject]
    private ScrollTopBtnInterop ScrollTopBtnInterop { get; set; } = default!;
    
    [Parameter]
    public int VisibleAtY { get; set; } = 60;

    [Parameter]
    public EventCallback OnClick { get; set; }

    /// <summary>
    /// Lets the JS side call OnVisibilityChanged; it is created on first render and released in
    /// DisposeAsync.
    /// </summary>
    private DotNetObjectReference<ScrollTopBtn> _CurrentComponentReference = default!;
    /// <summary>
    /// JS instance returned by InitializeAsync; it stays null until the first render completes,
    /// which DisposeAsync checks.
    /// </summary>
    private IJSObjectReference _JsInstance = default!;
    private bool _Disposed = false;
    private bool _Visible;
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> AdditionalAttributes { get; set; } = default!;

    [Parameter]
    public bool Disabled { get; set; } = false;

    [Parameter]
    public ScrollBehaviorTypeEnums ScrollBehavior { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "button");
        __builder.AddAttribute(1, "type", "button");
        // The "visible" class is present only while the last visibility report from JS was true.
        __builder.AddAttribute(2, "class", "btn " + (_Visible ? "visible" : String.Empty));
        __builder.AddAttribute(3, "disabled", Disabled);
        __builder.AddMultipleAttributes(4, AdditionalAttributes);
        __builder.AddAttribute(5, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClickAsync));
        __builder.AddMarkupContent(6, "<i class=\"bi bi-chevron-up\"></i>");
        __builder.CloseElement();
    }

    /// <summary>
    /// Initialization happens once, so VisibleAtY is read only at first render and later changes to
    /// it are not passed on.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _CurrentComponentReference = DotNetObjectReference.Create(this);
            _JsInstance = await ScrollTopBtnInterop.InitializeAsync(_CurrentComponentReference, VisibleAtY);
        }
    }

    /// <summary>
    /// The scroll is awaited before OnClick, so the parent's handler runs after the scroll call
    /// returns.
    /// </summary>
    async Task OnClickAsync()
    {
        await ScrollTopBtnInterop.ScrollToTopAsync(ScrollBehavior);
        await OnClick.InvokeAsync();
    }

    /// <summary>
    /// Called from JS; it re-renders only when the value actually flips, so repeated reports of the
    /// same state cost nothing.
    /// </summary>
    [JSInvokable]
    public void OnVisibilityChanged(bool visible)
    {
        if (_Visible != visible)
        {
            _Visible = visible;
            StateHasChanged();
        }
    }

    /// <summary>
    /// The _Disposed flag makes repeated calls do nothing. The JS side is told to "dispose" before
    /// its reference is released, and a lost connection just skips that cleanup.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (!_Disposed)
        {
            _Disposed = true;
            if (_JsInstance != null)
            {
                try
                {
                    await _JsInstance.InvokeVoidAsync("dispose");
                    await _JsInstance.DisposeAsync();
                }
                catch (JSDisconnectedException)
                {
                    // The circuit was terminated meanwhile.
                }
            }
            _CurrentComponentReference?.Dispose();
        }
    }
}
