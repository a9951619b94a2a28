/*
 * Renders a list of items as a carousel with Bootstrap-style markup and keeps a script-side
 * carousel instance in step with it. After the first render it creates a .NET object reference and
 * has CarouselInterop initialize script against the element id Uid. The returned JS object is held
 * in _JsInstance and is replaced whenever a different Items list is assigned. The two JSInvokable
 * methods, reachable through that reference, record SelectedIndex and toggle _ShouldRender, so
 * rendering pauses between the first call and the second. DisposeAsync releases the JS instance
 * and the object reference.
 */
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components;

public class Carousel<TItem> : ComponentBase, IAsyncDisposable
{
    //Properties Start
    public string Uid { get; private set; } = HelperService.GenerateUid();
    /// <summary>
    /// Index of the slide marked active in the markup. It is reset to 0 on each initialization and
    /// is otherwise set only by the two JSInvokable methods.
    /// </summary>
    public int SelectedIndex { get; private set; }
    //Properties End

    //Private Field Start
    private DotNetObjectReference<Carousel<TItem>> _CurrentComponentReference = default!;
    private IJSObjectReference? _JsInstance;
    /// <summary>
    /// Read by ShouldRender. It is false between OnSlideCarousel and OnSlidCarousel, which also
    /// suppresses any StateHasChanged made during that window.
    /// </summary>
    private bool _ShouldRender = true;
    /// <summary>
    /// Guards DisposeAsync so that a second call does nothing.
    /// </summary>
    private bool _Disposed;
    private List<TItem> _Items = [];
    //Private Field End

    //Render Tree Start
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Main Div
        __builder.OpenElement(0, "div");
        // The same id, prefixed with #, is the data-bs-target of every indicator and arrow button,
        // which ties those controls to this element.
        __builder.AddAttribute(1, "id", Uid);
        __builder.AddAttribute(2, "class", "carousel slide " + CssClass);
        __builder.AddAttribute(3, "b-z03usiiiiu");
        {
            // Begin Indicators Area
            if (ShowIndicators && Items.Count >= 2)
            {
                __builder.OpenElement(4, "div");
                __builder.AddAttribute(5, "class", "carousel-indicators");
                __builder.AddAttribute(6, "b-z03usiiiiu");
                {
                    for (int i = 0; i < Items.Count; i++)
                    {
                        bool active = SelectedIndex == i;
                        // Multi Button
                        __builder.OpenElement(7, "button");
                        __builder.AddAttribute(8, "type", "button");
                        __builder.AddAttribute(9, "data-bs-target", "#" + Uid);
                        __builder.AddAttribute(10, "data-bs-slide-to", i);
                        __builder.AddAttribute(11, "class", active ? "active" : string.Empty);
                        // bool.ToString yields True or False; lowering it gives the true/false
                        // values this attribute takes.
                        __builder.AddAttribute(12, "aria-current", active.ToString().ToLower());
                        __builder.AddAttribute(13, "aria-label", "Slide " + (i + 1));
                        __builder.AddAttribute(14, "b-z03usiiiiu");
                        __builder.CloseElement();// Close Button Tag
                    }
                }
                __builder.CloseElement(); // Close Indicators
            }
            // End Indicators Area

            // Begin Slider Content Items
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "carousel-inner");
            __builder.AddAttribute(17, "b-z03usiiiiu");
            {
                // Sequence numbers repeat on every pass of the loop. The diff relies on them being
                // fixed positions in source, not unique per item.
                for (int i = 0; i < Items.Count; i++)
                {
                    bool active = SelectedIndex == i;
                    __builder.OpenElement(18, "div");
                    __builder.AddAttribute(19, "class", "carousel-item " + (active ? "active" : string.Empty));
                    __builder.AddAttribute(20, "b-z03usiiiiu");
                    {
                        // Without an ItemContent template, each slide renders as an empty div that
                        // still gets its own indicator.
                        if (ItemContent != null)
                            __builder.AddContent(21, ItemContent(Items[i]));
                    }
                    __builder.CloseElement(); // icinde
                }
            }
            __builder.CloseElement(); // carousel-inner
            // End Slider Content Items

            // Begin Prev & Next Button
            if (Items.Count >= 2)
            {
                __builder.OpenElement(22, "button");
                __builder.AddAttribute(23, "class", "carousel-control-prev");
                __builder.AddAttribute(24, "type", "button");
                __builder.AddAttribute(25, "data-bs-target", "#" + Uid);
                __builder.AddAttribute(26, "data-bs-slide", "prev");
                __builder.AddAttribute(27, "b-z03usiiiiu");
                __builder.AddMarkupContent(28, "<span class=\"carousel-control-prev-icon\" aria-hidden=\"true\" b-z03usiiiiu></span>\r\n            ");

                __builder.AddMarkupContent(29, "<span class=\"visually-hidden\" b-z03usiiiiu>Previous</span>");
                __builder.CloseElement(); //Close Button

                __builder.AddMarkupContent(30, "\r\n        ");
                __builder.OpenElement(31, "button");
                __builder.AddAttribute(32, "class", "carousel-control-next");
                __builder.AddAttribute(33, "type", "button");
                __builder.AddAttribute(34, "data-bs-target", "#" + Uid);
                __builder.AddAttribute(35, "data-bs-slide", "next");
                __builder.AddAttribute(36, "b-z03usiiiiu");

                __builder.AddMarkupContent(37, "<span class=\"carousel-control-next-icon\" aria-hidden=\"true\" b-z03usiiiiu></span>\r\n            ");
                __builder.AddMarkupContent(38, "<span class=\"visually-hidden\" b-z03usiiiiu>Next</span>");
                __builder.CloseElement();//Close Button
            }
            // End Prev & Next Button
        }
        __builder.CloseElement(); // Close Main Div
    }
    //Render Tree End

    //Parameter Start
    [Inject] private CarouselInterop CarouselInterop { get; set; } = default!;
    #region Items
    [Parameter]
    public List<TItem> Items
    {
        get { return _Items; }
        set
        {
            // The comparison is by reference. Assigning a different list re-initializes the script
            // instance. Adding to or removing from the same list does not, and neither does
            // passing the same instance again.
            if (value != _Items)
            {
                _Items = value;
                // The setter cannot await, so this runs fire-and-forget, and an exception from
                // re-initialization is not observed here.
                _ = InitAsync();
            }
        }
    }
    #endregion
    [Parameter] public RenderFragment<TItem>? ItemContent { get; set; }
    #region Indicators
    [Parameter] public bool ShowIndicators { get; set; } = true;
    #endregion
    [Parameter] public string CssClass { get; set; } = string.Empty;
    // Parameter End
    //Life Circle Method and Overriding Method Start
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The reference must exist before InitAsync(true) hands it to interop; it lives until
            // DisposeAsync.
            _CurrentComponentReference = DotNetObjectReference.Create(this);
            await InitAsync(true);
        }
    }

    protected override bool ShouldRender()
    {
        return _ShouldRender;
    }
    //Life Circle Method and Overriding Method End

    #region Init
    public async Task InitAsync()
    {
        // Before the first render there is no JS instance, so this does nothing; the first-render
        // path performs the initial setup with listeners.
        if (_JsInstance != null)
        {
            await InitAsync(false);
        }
    }

    private async Task InitAsync(bool addListeners)
    {
        // The old script instance is disposed and released before a new one is created for the
        // same id.
        if (_JsInstance != null)
        {
            await _JsInstance.InvokeVoidAsync("dispose");
            await _JsInstance.DisposeAsync();
        }

        // Resetting to 0 and rendering first means the markup shows the first slide as active when
        // the new instance is created.
        SelectedIndex = 0;
        StateHasChanged();

        // addListeners is true only on the call from the first render; every re-initialization
        // passes false.
        _JsInstance = await CarouselInterop.InitializeAsync(Uid, _CurrentComponentReference, addListeners);
        StateHasChanged();
    }
    #endregion
    //Public Methods Start
    #region OnSlideCarousel - Slide
    [JSInvokable]
    public async Task OnSlideCarousel(string direction,
                                      int from,
                                      int to)
    {
        // Rendering is switched off before the index changes, so no markup update happens until
        // OnSlidCarousel switches it back on.
        _ShouldRender = false;
        SelectedIndex = to;
        await Task.CompletedTask;
    }
    #endregion

    #region OnSlidedCarousel - Slided
    [JSInvokable]
    public async Task OnSlidCarousel(string direction,
                                   int from,
                                   int to)
    {
        // Turns rendering back on without calling StateHasChanged, so the new SelectedIndex shows
        // at the next render triggered elsewhere.
        SelectedIndex = to;
        _ShouldRender = true;
        await Task.CompletedTask;
    }
    #endregion
    #region DisposeAsync
    public async ValueTask DisposeAsync()
    {
        if (!_Disposed)
        {
            _Disposed = true;

            if (_JsInstance != null)
            {
                // JSDisconnectedException is swallowed because the script side may already be gone
                // during disposal. Other exceptions propagate.
                try
                {
                    await _JsInstance.InvokeVoidAsync("dispose");
                    await _JsInstance.DisposeAsync();
                }
                catch (JSDisconnectedException) { }
            }

            // Null-conditional because the reference is created only on the first render; a
            // component disposed before it renders has none.
            _CurrentComponentReference?.Dispose();
        }
    }
    #endregion
    //Public Methods End
}
