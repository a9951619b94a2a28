/*
 * Wraps child content in a Bootstrap modal dialog that script shows and hides by element id, and
 * ties it to browser history so the back button closes an open dialog. After the first render it
 * subscribes to location changes and hands the id and a .NET reference to the interop. Script then
 * calls OnShow, OnShown, OnHide and OnHidden, which raise the matching callbacks. OnShown pushes a
 * history entry and OnHidden goes back over it, while the location handler hides the dialog on
 * navigation; _HistoryModalEventListener tells these paths apart for one show or hide.
 */
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Models.Attributes;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Services;
using ELDELIA.Blazor.JSInterop.Scroll;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components
{
    public class Modal : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// History state that marks the entry this component pushes, checked in OnHidden before
        /// going back.
        /// </summary>
        private const string HISTORY_ENTRY_STATE = nameof(Modal);

        [Inject]
        private ScrollInterop ScrollInterop { get; set; } = null!;

        [Inject]
        private HistoryInterop HistoryInterop { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private ModalInterop ModalInterop { get; set; } = null!;

        private DotNetObjectReference<Modal>? _CurrentComponentReference;
        private IJSObjectReference? _JsInstance;
        private bool _Disposed;
        /// <summary>
        /// Set false only by the location handler, so the hide it starts does not step back through
        /// history; reset to true after every OnShown and OnHidden.
        /// </summary>
        private bool _HistoryModalEventListener = true;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", Id);
            __builder.AddAttribute(2, "class", "modal fade");
            __builder.AddAttribute(3, "tabindex", "-1");
            __builder.AddAttribute(4, "aria-hidden", "true");
            // With a static backdrop and keyboard off, Bootstrap closes the dialog neither on an
            // outside click nor on Escape.
            __builder.AddAttribute(5, "data-bs-backdrop", StaticBackdrop ? "static" : "true");
            __builder.AddAttribute(6, "data-bs-keyboard", StaticBackdrop ? "false" : "true");
            __builder.AddMultipleAttributes(7, AdditionalAttributes);
            if (CloseBtnOnBackdrop)
            {
                // Fixed in the viewport's top right corner so it sits over the backdrop;
                // data-bs-dismiss closes the dialog.
                __builder.AddMarkupContent(8, "<button type=\"button\" class=\"btn text-white\" data-bs-dismiss=\"modal\" aria-label=\"Close\" style=\"position:fixed; right:.5rem; top:.5rem; font-size:18px; border:none;\"><i class=\"bi bi-x-lg\"></i></button>");
            }
            __builder.OpenElement(9, "div");
            // Only the inner dialog is hidden, and it still takes its space.
            __builder.AddAttribute(10, "style", "visibility:" + (Visibility ? "visible" : "hidden") + ";");
            // Each enum parameter is turned into its CSS classes by CssClassAttribute and joined
            // with spaces.
            __builder.AddAttribute(11, "class", "modal-dialog modal-dialog-centered "
                                                + CssClassAttribute.GetCssClassesToString(Size) + " "
                                                + CssClassAttribute.GetCssClassesToString(Fullscreen) + " "
                                                + CssClassAttribute.GetCssClassesToString(Scrollable));
            __builder.AddContent(12, ChildContent);
            __builder.CloseElement();
            __builder.CloseElement();
        }

        [Parameter]
        public ModalSize Size { get; set; } = ModalSize.Default;

        [Parameter]
        public EventCallback Hide { get; set; }

        [Parameter]
        public EventCallback Hidden { get; set; }

        [Parameter]
        public EventCallback Show { get; set; }

        [Parameter]
        public EventCallback Shown { get; set; }

        [Parameter]
        public bool Visibility { get; set; } = true;

        /// <summary>
        /// Generated once per instance; it is the element id and the key for every ModalInterop
        /// call.
        /// </summary>
        public string Id { get; private set; } = HelperService.GenerateUid();

        [Parameter]
        public RenderFragment? ChildContent { get; set; } = null!;

        public bool IsShown { get; private set; }

        [Parameter]
        public ModalFullscreen Fullscreen { get; set; }

        [Parameter]
        public ModalScrollable Scrollable { get; set; }

        [Parameter]
        public bool CloseBtnOnBackdrop { get; set; }

        [Parameter]
        public bool StaticBackdrop { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object>? AdditionalAttributes { get; set; } = null!;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Subscribed only after the first render and removed again in DisposeAsync.
                NavigationManager.LocationChanged += NavigationManager_LocationChanged;
                _CurrentComponentReference = DotNetObjectReference.Create(this);
                _JsInstance = await ModalInterop.InitializeAsync(Id, _CurrentComponentReference);
            }
        }

        private async void NavigationManager_LocationChanged(object? sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            //  When the user is navigating away from the page with a modal opened,
            //  hide the modal so right after the user click back button he is not faced with a opened modal from the last page
            if (_Disposed is false && IsShown)
            {
                // Clearing the flag makes the following OnHidden skip going back, which would undo
                // the navigation that just happened; pressing back with the dialog open also lands
                // here, so that back press itself consumes the pushed entry.
                _HistoryModalEventListener = false;
                await HideAsync();
            }
        }

        public async Task ShowAsync()
            => await ModalInterop.ShowAsync(Id);

        public async Task HideAsync()
            => await ModalInterop.HideAsync(Id);

        public async Task ToggleAsync()
            => await ModalInterop.ToggleAsync(Id);

        [JSInvokable]
        public async Task OnShow()
            => await Show.InvokeAsync();

        [JSInvokable]
        public async Task OnShown()
        {
            IsShown = true;
            //  Push a history entry so the browser back navigation closes the modal
            //  without reacting to the entry pushed here
            if (_HistoryModalEventListener)
            {
                // Pending scrolling is cancelled, and the handler is detached around the push, so
                // a location change it raises is not taken as navigation away, which would hide
                // the dialog at once.
                NavigationManager.LocationChanged -= NavigationManager_LocationChanged;
                await ScrollInterop.CancelScrollAsync();
                await HistoryInterop.PushStateAsync(HISTORY_ENTRY_STATE, null);
                NavigationManager.LocationChanged += NavigationManager_LocationChanged;
            }
            // Reset so the next show pushes again even when this one skipped the push.
            _HistoryModalEventListener = true;
            await Shown.InvokeAsync();
        }

        [JSInvokable]
        public async Task OnHide()
            => await Hide.InvokeAsync();

        [JSInvokable]
        public async Task OnHidden()
        {
            IsShown = false;
            // Goes back only if the current entry is still the one pushed in OnShown, so a dialog
            // closed after other history changes leaves those entries alone.
            if (_HistoryModalEventListener)
            {
                if (string.Equals(await HistoryInterop.StateAsync(), HISTORY_ENTRY_STATE))
                {
                    NavigationManager.LocationChanged -= NavigationManager_LocationChanged;
                    // Detached so the back step that removes the entry does not reach the location
                    // handler.
                    await HistoryInterop.BackAsync();
                    NavigationManager.LocationChanged += NavigationManager_LocationChanged;
                }
            }
            _HistoryModalEventListener = true;
            await Hidden.InvokeAsync();
        }

        public async ValueTask DisposeAsync()
        {
            if (_Disposed is false)
            {
                // Set first so a second call does nothing and the location handler ignores late
                // events.
                _Disposed = true;

                // Unsubscribed before script teardown, so navigation during disposal no longer
                // tries to hide the dialog.
                NavigationManager.LocationChanged -= NavigationManager_LocationChanged;

                if (_JsInstance is not null)
                {
                    try
                    {
                        // A disconnected circuit is ignored because the browser side is already
                        // gone.
                        await _JsInstance.InvokeVoidAsync("dispose");
                        await _JsInstance.DisposeAsync();
                    }
                    catch (JSDisconnectedException)
                    {
                    }
                }
                _CurrentComponentReference?.Dispose();
            }
        }
    }
}
