#region Using Directives

using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Services;
using ELDELIA.Blazor.JSInterop.Scroll;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

#endregion

namespace ELDELIA.Blazor.Components;

/// <summary>
/// Représente un panneau latéral coulissant depuis le côté de l'écran.
/// </summary>
public class Offcanvas : ComponentBase, IAsyncDisposable
{
    #region Services

    [Inject] private NavigationManager NavigationManager
    { get; set; } = default!;

    [Inject] private ScrollInterop ScrollInterop
    { get; set; } = default!;

    [Inject] private HistoryInterop HistoryInterop
    { get; set; } = default!;

    [Inject] private OffcanvasInterop OffcanvasInterop
    { get; set; } = default!;

    #endregion

    #region Fields

    private const string HISTORY_ENTRY_STATE = nameof(Offcanvas);

    private DotNetObjectReference<Offcanvas> _CurrentComponentReference = default!;
    private IJSObjectReference _JsInstance = default!;
    private bool _Disposed;
    private bool _HistoryOffcanvasEventListener = true;

    #endregion

    #region Parameters

    /// <summary>
    /// Événement déclenché au moment où la méthode HideAsync est appelée.
    /// </summary>
    [Parameter]
    public EventCallback Hide
    { get; set; } = default!;

    /// <summary>
    /// Événement déclenché lorsque l'offcanvas est entièrement masqué.
    /// </summary>
    [Parameter]
    public EventCallback Hidden
    { get; set; } = default!;

    /// <summary>
    /// Événement déclenché au moment où la méthode ShowAsync est appelée.
    /// </summary>
    [Parameter]
    public EventCallback Show
    { get; set; } = default!;

    /// <summary>
    /// Événement déclenché lorsque l'offcanvas est entièrement visible.
    /// </summary>
    [Parameter]
    public EventCallback Shown
    { get; set; } = default!;

    /// <summary>
    /// Détermine l'emplacement de l'offcanvas.
    /// </summary>
    [Parameter]
    public OffcanvasPlacement Placement
    { get; set; } = default!;

    /// <summary>
    /// Contenu affiché dans l'en-tête de l'offcanvas.
    /// </summary>
    [Parameter]
    public RenderFragment HeaderContent
    { get; set; } = default!;

    /// <summary>
    /// Contenu principal de l'offcanvas.
    /// </summary>
    [Parameter]
    public RenderFragment ChildContent
    { get; set; } = default!;

    /// <summary>
    /// Attributs HTML supplémentaires appliqués au composant.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> AdditionalAttributes
    { get; set; } = default!;

    #endregion

    #region Public Properties

    /// <summary>
    /// Identifiant unique de l'offcanvas.
    /// </summary>
    public string Id { get; private set; } = HelperService.GenerateUid();

    /// <summary>
    /// Indique si l'offcanvas est actuellement affiché.
    /// </summary>
    public bool IsShown { get; private set; } = false;

    #endregion

    #region Protected Methods

    /// <summary>
    /// Construit l'arbre de rendu du composant.
    /// </summary>
    /// <param name="__builder">Constructeur de render tree.</param>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "offcanvas offcanvas-" + Placement.ToString().ToLower());
        __builder.AddAttribute(2, "tabindex", "-1");
        __builder.AddAttribute(3, "id", Id);
        __builder.AddMultipleAttributes(4, AdditionalAttributes);
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "offcanvas-header");
        __builder.AddContent(7, HeaderContent);
        __builder.CloseElement();
        __builder.AddMarkupContent(8, "\r\n    ");
        __builder.OpenElement(9, "div");
        __builder.AddAttribute(10, "class", "offcanvas-body");
        __builder.AddContent(11, ChildContent);
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Exécute les actions d'initialisation après le premier rendu du composant.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            NavigationManager.LocationChanged += NavigationManager_LocationChanged;
            this._CurrentComponentReference = DotNetObjectReference.Create(this);
            this._JsInstance = await OffcanvasInterop.InitializeAsync(Id, this._CurrentComponentReference);
        }
    }

    /// <summary>
    /// Gère la fermeture automatique de l'offcanvas lors d'un changement d'URL.
    /// </summary>
    private async void NavigationManager_LocationChanged(object? sender, LocationChangedEventArgs e)
    {
        if (!_Disposed && IsShown)
        {
            _HistoryOffcanvasEventListener = false;
            await HideAsync();
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Affiche l'offcanvas.
    /// </summary>
    public async Task ShowAsync() =>
        await OffcanvasInterop.ShowAsync(this.Id);

    /// <summary>
    /// Masque l'offcanvas.
    /// </summary>
    public async Task HideAsync() =>
        await OffcanvasInterop.HideAsync(this.Id);

    /// <summary>
    /// Alterne entre l'affichage et le masquage de l'offcanvas.
    /// </summary>
    public async Task ToggleAsync() =>
         await OffcanvasInterop.ToggleAsync(this.Id);

    /// <summary>
    /// Méthode JSInvokable appelée avant l'affichage de l'offcanvas.
    /// </summary>
    [JSInvokable]
    public async Task OnShow() =>
        await Show.InvokeAsync();

    /// <summary>
    /// Méthode JSInvokable appelée après l'affichage complet de l'offcanvas.
    /// </summary>
    [JSInvokable]
    public async Task OnShown()
    {
        IsShown = true;

        if (this._HistoryOffcanvasEventListener)
        {
            NavigationManager.LocationChanged -= NavigationManager_LocationChanged;
            await this.ScrollInterop.CancelScrollAsync();
            await this.HistoryInterop.PushStateAsync(HISTORY_ENTRY_STATE, null);
            NavigationManager.LocationChanged += NavigationManager_LocationChanged;
        }

        _HistoryOffcanvasEventListener = true;
        await Shown.InvokeAsync();
    }

    /// <summary>
    /// Méthode JSInvokable appelée avant le masquage de l'offcanvas.
    /// </summary>
    [JSInvokable]
    public async Task OnHide() =>
        await Hide.InvokeAsync();

    /// <summary>
    /// Méthode JSInvokable appelée après le masquage complet de l'offcanvas.
    /// </summary>
    [JSInvokable]
    public async Task OnHidden()
    {
        IsShown = false;

        if (this._HistoryOffcanvasEventListener)
        {
            if (string.Equals(await this.HistoryInterop.StateAsync(), HISTORY_ENTRY_STATE))
            {
                NavigationManager.LocationChanged -= NavigationManager_LocationChanged;
                await this.HistoryInterop.BackAsync();
                NavigationManager.LocationChanged += NavigationManager_LocationChanged;
            }
        }

        _HistoryOffcanvasEventListener = true;
        await Hidden.InvokeAsync();
    }

    /// <summary>
    /// Libère les ressources JavaScript et .NET utilisées par l'offcanvas.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (!this._Disposed)
        {
            this._Disposed = true;
            NavigationManager.LocationChanged -= NavigationManager_LocationChanged;

            if (this._JsInstance != null)
                try
                {
                    await this._JsInstance.InvokeVoidAsync("dispose");
                    await this._JsInstance.DisposeAsync();
                }
                catch (JSDisconnectedException)
                { }

            this._CurrentComponentReference?.Dispose();
        }
    }

    #endregion
}
