/*
 * Renders a list from a linked list through an item template and asks the parent for more items
 * when script calls back about a 1px indicator element at the growing edge. After the first render
 * the indicator, the direction and a .NET reference go to the interop. Script then calls
 * LoadMoreItems, which shows a spinner and raises OnLoadMoreItems with the edge item. It disables
 * further calls when the list reference and count come back unchanged. _Loading, _ShouldRender and
 * _DisableLoadMoreItems are shared between rendering, the parameter setters and LoadMoreItems, and
 * DisposeAsync releases the script object and the reference.
 */
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components
{
    public class InfiniteScrolling<T> : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Captured on every render by AddLastItemIndicator; the value read at first render is the
        /// one handed to script, and Down loads scroll to it.
        /// </summary>
        private ElementReference _LastItemIndicator = new();
        private readonly string _UniqueId = HelperService.GenerateUid();
        private DotNetObjectReference<InfiniteScrolling<T>>? _CurrentComponentReference;
        private IJSObjectReference? _JsInstance;
        private bool _ShouldRender = true;
        private bool _Loading;
        private LinkedList<T> _Items = new();
        /// <summary>
        /// Defaults to true, so a handler that adds nothing stops further loads unless the parent
        /// turns this off.
        /// </summary>
        private bool _AutoDisableLoadMoreItems = true;

        [Inject]
        private InfiniteScrollingInterop InfiniteScrollingInterop { get; set; } = null!;

        /// <summary>
        /// Set by LoadMoreItems after a load that changed nothing; this class clears it only when
        /// Items gets a different list instance or AutoDisableLoadMoreItems changes value.
        /// </summary>
        public bool _DisableLoadMoreItems;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // For Up the indicator and spinner come before the items, so the list grows at the
            // top, and the hidden spinner keeps its space through visibility.
            if (Direction == InfiniteScrollingDirection.Up)
            {
                // Sequence numbers are fixed per position: the indicator takes 0 to 2, the spinner
                // 4 to 8 and every item 9, so the diff matches frames across renders.
                AddLastItemIndicator(__builder, 0);
                __builder.AddMarkupContent(3, "\r\n    ");
                AddSpinner(__builder, 4, "text-center mt-1", "visibility:" + (_Loading ? "visible" : "hidden") + ";");
            }

            if (ItemTemplate is not null)
            {
                // Walks node by node so each item can be paired with its predecessor; a null Items
                // renders no items.
                var currentNode = Items?.First;
                while (currentNode is not null)
                {
                    var infiniteScrollingItem = CreateInfiniteScrollingItem(currentNode);
                    if (infiniteScrollingItem is not null)
                        __builder.AddContent(9, ItemTemplate(infiniteScrollingItem));

                    currentNode = currentNode.Next;
                }
            }

            if (Direction == InfiniteScrollingDirection.Down)
            {
                // With KeepSpinnerBottomSize the hidden spinner keeps its height, otherwise it
                // collapses with display none; the two variants use sequences 10 and 15 so they
                // count as different elements, and the indicator at 20 stays last.
                if (KeepSpinnerBottomSize)
                    AddSpinner(__builder, 10, "text-center mb-1", "visibility:" + (_Loading ? "visible" : "hidden") + ";");
                else
                    AddSpinner(__builder, 15, "text-center mb-1", "display:" + (_Loading ? "block" : "none") + ";");
                AddLastItemIndicator(__builder, 20);
            }
        }

        private void AddLastItemIndicator(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "style", "height:1px;");
            builder.AddElementReferenceCapture(sequence + 2, value => _LastItemIndicator = value);
            builder.CloseElement();
        }

        private static void AddSpinner(RenderTreeBuilder builder, int sequence, string cssClass, string style)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, "style", style);
            builder.OpenComponent<Spinner>(sequence + 3);
            builder.AddComponentParameter(sequence + 4, "Type", SpinnerType.BorderSM);
            builder.CloseComponent();
            builder.CloseElement();
        }

        [Parameter]
        public EventCallback<InfiniteScrollingItem<T>> OnLoadMoreItems { get; set; }

        [Parameter]
        public LinkedList<T> Items
        {
            get => _Items;
            set
            {
                // Only a different list instance re-enables loading; adding nodes to the same list
                // leaves an earlier disable in place.
                if (_Items != value)
                {
                    _Items = value;
                    _DisableLoadMoreItems = false;
                }
            }
        }

        [Parameter]
        public InfiniteScrollingDirection Direction { get; set; }

        [Parameter]
        public RenderFragment<InfiniteScrollingItem<T>> ItemTemplate { get; set; } = null!;

        [Parameter]
        public bool KeepSpinnerBottomSize { get; set; }

        /// <summary>
        /// Automatically turns off the load more items event if the queue 
        /// contains no more items or stops adding new items
        /// </summary>
        [Parameter]
        public bool AutoDisableLoadMoreItems
        {
            get => _AutoDisableLoadMoreItems;
            set
            {
                // Any change of the flag, either way, clears an earlier disable, so switching it
                // off and on restarts loading.
                if (_AutoDisableLoadMoreItems != value)
                {
                    _AutoDisableLoadMoreItems = value;
                    _DisableLoadMoreItems = false;
                }
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                _CurrentComponentReference = DotNetObjectReference.Create(this);
                // The returned script object is kept so DisposeAsync can tear it down; the
                // indicator reference captured during this first render is the one passed.
                _JsInstance = await InfiniteScrollingInterop.InitializeAsync(_LastItemIndicator, Direction, _CurrentComponentReference);
            }
        }

        protected override bool ShouldRender()
            => _ShouldRender;

        private InfiniteScrollingItem<T>? CreateInfiniteScrollingItem(LinkedListNode<T>? item)
        {
            // Pairs the node's value with the previous node's value, or default for the first
            // node; a null node, as from an empty list, gives null, which LoadMoreItems passes on
            // to the handler.
            return item is null ? null : new InfiniteScrollingItem<T>(item.Value, item.Previous is null ? default! : item.Previous.Value);
        }

        [JSInvokable]
        public async Task LoadMoreItems()
        {
            // Returns at once while a load runs, when no handler is bound or after auto-disable,
            // so overlapping script calls never raise the event twice.
            if (_Loading || Items is null || OnLoadMoreItems.HasDelegate is false || _DisableLoadMoreItems)
                return;

            try
            {
                _Loading = true;
                // Draws the spinner before the handler runs, while _ShouldRender is still true.
                StateHasChanged();

                LinkedListNode<T>? referenceItemNode;
                if (Direction == InfiniteScrollingDirection.Down)
                {
                    // For Down the view is scrolled to the indicator first and the last node is
                    // the reference; for Up the first node is.
                    await InfiniteScrollingInterop.ScrollToEndAsync(_LastItemIndicator);
                    referenceItemNode = Items.Last;
                }
                else
                {
                    referenceItemNode = Items.First;
                }

                var infiniteScrollingItem = CreateInfiniteScrollingItem(referenceItemNode);
                // Reference and count are saved to detect whether the handler changed anything:
                // with 20 items, adding 10 gives 30 and keeps loading on, adding none leaves 20
                // and disables it.
                var referenceBackup = Items;
                var totalItemBackup = Items.Count;
                // Renders of this component are suppressed while the handler runs, so parameter
                // updates it causes are drawn once, by the finally block.
                _ShouldRender = false;
                await OnLoadMoreItems.InvokeAsync(infiniteScrollingItem);
                if (AutoDisableLoadMoreItems && ReferenceEquals(Items, referenceBackup) && Items.Count == totalItemBackup)
                {
                    //  The event load more items was not implemented or was not added any new item
                    //  so set the flag to later no more call the event
                    _DisableLoadMoreItems = true;
                }
            }
            finally
            {
                // Runs even when the handler throws, so loading can be retried and rendering
                // resumes; the exception still propagates to the caller.
                _ShouldRender = true;
                _Loading = false;
                //  Call StateHasChanged even if the dispose was called
                StateHasChanged();
            }
        }

        public async ValueTask DisposeAsync()
        {
            if (_JsInstance is not null)
            {
                try
                {
                    // Script tears down its side first; a disconnected circuit is ignored because
                    // the browser side is already gone.
                    await _JsInstance.InvokeVoidAsync("dispose");
                    await _JsInstance.DisposeAsync();
                }
                catch (JSDisconnectedException)
                {
                }
            }

            // The .NET reference is released last, after script has been told to dispose.
            _CurrentComponentReference?.Dispose();
        }
    }
}
