using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Models.Enums;
using ELDELIA.Blazor.Components.Resources;
using ELDELIA.Blazor.Components.Services;
using ELDELIA.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components;

/// <summary>
/// Représente une conversation entre deux ou plusieurs utilisateurs.
/// </summary>
public partial class Conversation : ComponentBase, IAsyncDisposable
{
    private readonly string _Uid = HelperService.GenerateUid();
    private ElementReference _RootElement;
    private IJSObjectReference? _JsInstance;
    private bool _DisabledAllowPrivatePictureAccess;
    private bool _IsAllowPrivatePictureAccessLoading;
    private bool _IsChannelChanging;
    private MessageModel? _FirstMessageNotRead;
    private ChannelModel _Channel = new();

    /// <summary>
    /// Gets or sets the URL for attachment previews.
    /// </summary>
    [Parameter]
    public string UrlAttachmentPreview { get; set; } = "/Attachment/Preview";
    /// <summary>
    /// Gets or sets the URL for attachment downloads.
    /// </summary>
    [Parameter]
    public string UrlAttachmentDownload { get; set; } = "/Attachment/Download";
    /// <summary>
    /// Get or sets the photoswipe interop.
    /// </summary>
    [Inject]
    private PhotoswipeInterop PhotoswipeInterop { get; set; }
    /// <summary>
    /// Get or sets the conversation interop.
    /// </summary>
    [Inject]
    private ConversationInterop ConversationInterop { get; set; }
    /// <summary>
    /// Gets or sets the callback method called when more items are loaded for the infinite scrolling component.
    /// </summary>
    [Parameter]
    public EventCallback<InfiniteScrollingItem<MessageModel>> OnLoadMoreItems { get; set; }
    /// <summary>
    /// Represents a callback that is triggered when the channel in the conversation is changed.
    /// </summary>
    [Parameter]
    public EventCallback<ChannelModel> OnChannelChanged { get; set; }
    /// <summary>
    /// Callback to be invoked when info button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback<MessageModel> OnInfoClick { get; set; }
    /// <summary>
    /// Callback to be invoked when response button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback<MessageModel> OnResponseClick { get; set; }
    /// <summary>
    /// Callback to be invoked when delete button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback<MessageModel> OnDeleteClick { get; set; }
    /// <summary>
    /// Callback to be invoked when allow access button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback OnAllowPrivatePictureAccessClick { get; set; }
    /// <summary>
    /// Callback to be invoked when see pictures button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback OnSeePicturesClick { get; set; }
    /// <summary>
    /// Gets or sets the CSS class
    /// </summary>
    [Parameter]
    public string CssClass { get; set; }
    /// <summary>
    /// Channel information of the current conversation
    /// </summary>
    [Parameter]
    public ChannelModel Channel
    {
        get => _Channel;
        set
        {
            if (_Channel != value)
            {
                if (Equals(_Channel, value))
                {
                    _Channel = value;
                    StateHasChanged();
                }
                else
                {
                    _IsChannelChanging = true;
                    _Channel = value;
                    _DisabledAllowPrivatePictureAccess = false;
                    _IsAllowPrivatePictureAccessLoading = false;
                    StateHasChanged();
                    _ = InvokeAsync(async () =>
                    {
                        await Task.Delay(1);
                        _IsChannelChanging = false;
                        StateHasChanged();
                        await Task.Delay(1);
                        await OnChannelChanged.InvokeAsync(_Channel);
                    });
                }
            }
        }
    }
    /// <summary>
    /// Initializes the JavaScript instance and the Photoswipe gallery after the first render.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _JsInstance = await ConversationInterop.InitAsync(_RootElement);
            await PhotoswipeInterop.InitAsync(_Uid, ".ps-img");
        }
    }
    /// <summary>
    /// Set scroll to end
    /// </summary>
    public async Task ScrollToEndAsync()
    {
        if (_FirstMessageNotRead != null)
        {
            _FirstMessageNotRead = null;
            StateHasChanged();
            await Task.Delay(1);
        }
        await ConversationInterop.ScrollToEndAsync(_RootElement);
    }
    /// <summary>
    /// Set scroll to first message not read or to end if none found.
    /// </summary>
    public async Task ScrollToNotReadOrToEndAsync(DateTime? afterDate = null)
    {
        // Trouve le premier message non lu.
        var message = (Channel.Messages.Select(m => new
        {
            m,
            md = m.GetMessageUserData()
        })
        .Where(c => !c.md.IsFromMe && c.m != null)
        .Where(c => !c.m!.DateRead.HasValue || (afterDate.HasValue && c.m!.DateRead > afterDate))
        .Select(c => c.m).FirstOrDefault()) ?? null;

        // Si différent on update l'interface.
        if (_FirstMessageNotRead != message)
        {
            _FirstMessageNotRead = message;
            StateHasChanged();
            await Task.Delay(1);
        }

        // Scroll à la position du premier message non lu ou à la fin s'il n'y en a pas.
        await ConversationInterop.ScrollToNotReadOrToEndAsync(_RootElement);
    }
    /// <summary>
    /// On allow private picture access button click
    /// </summary>
    private async Task OnAllowPrivatePictureAccessClickAsync()
    {
        try
        {
            _DisabledAllowPrivatePictureAccess = true;
            _IsAllowPrivatePictureAccessLoading = true;
            StateHasChanged();

            await OnAllowPrivatePictureAccessClick.InvokeAsync();
        }
        catch
        {
            _DisabledAllowPrivatePictureAccess = false;
        }
        finally
        {
            _IsAllowPrivatePictureAccessLoading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Disposes the JavaScript instance asynchronously.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_JsInstance != null)
        {
            try
            {
                await _JsInstance.InvokeVoidAsync("dispose");
                await _JsInstance.DisposeAsync();
            }
            catch (JSDisconnectedException) { }
        }
    }
}
