/*
 * A Blazor input that turns typed text into a place value holding latitude, longitude and a
 * formatted address, filled either by JavaScript autocomplete suggestions or by a current-position
 * button. After the first render it wires a one-shot timer and the cascading EditContext's
 * validation request. It also passes the captured input element and a .NET reference to
 * PlaceAutocompleteInterop.InitAsync, so JavaScript can call OnJSPlaceChanged. JS selection,
 * committed text edits, the geolocation lookup and form validation all go through StartValidate.
 * Each call restarts a 190 ms timer, and when it fires, Validate marshals onto the renderer,
 * notifies the EditContext and sets the validity CSS class. DisposeAsync undoes the subscription
 * and releases the timer, the JS instance and the .NET reference.
 */
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.JSInterop.Geolocation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Timer = System.Timers.Timer;

namespace ELDELIA.Blazor.Components;

/// <summary>
/// Campo de autocompletado para direcciones basado en Google maps
/// </summary>
public class PlaceAutocomplete: ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Mirrors what the input shows; it can drift from Value.FormattedAddress while typing, and
    /// OnChangeAsync compares the two to decide whether the selected place is stale.
    /// </summary>
    private string _Text = string.Empty;
    private string _CssValidation = string.Empty;
    /// <summary>
    /// AutoReset false makes each Start raise Elapsed once, 190 ms later; since StartValidate
    /// restarts it, a burst of changes yields a single validation 190 ms after the last one.
    /// </summary>
    private readonly Timer _ValidateTimer = new(190) { AutoReset = false };
    private string _CurrentPositionError = string.Empty;
    /// <summary>
    /// True while a geolocation lookup runs; the button is disabled and shows a spinner instead of
    /// the icon.
    /// </summary>
    private bool _CurrentPositionLoading;

    /// <summary>
    /// Referencia a la intancia del control logging
    /// </summary>
	[Inject] private ILogger<PlaceAutocomplete> Logger { get; set; } = default!;

    /// <summary>
    /// Id único del control
    /// </summary>
    [Parameter] public string Id { get; set; } = Services.HelperService.GenerateUid();

    /// <summary>
    /// Place holder
    /// </summary>
    [Parameter] public string Placeholder { get; set; } = string.Empty;

    /// <summary>
    /// Clases que se añadirán al control
    /// </summary>
    [Parameter] public string CssClass { get; set; } = "form-control";

    [Parameter] public EventCallback<PlaceAutocompleteValue> ValueChanged { get; set; }

    [CascadingParameter] private EditContext? EditContext { get; set; }

    /// <summary>
    /// Expresión que representa la etiqueta del campo ej. () => Input.Name
    /// </summary>
    [Parameter] public System.Linq.Expressions.Expression<Func<object>>? Label { get; set; }

    /// <summary>
    /// Campo no editable
    /// </summary>
    [Parameter] public bool Disabled { get; set; }

    /// <summary>
    /// Atributos adicionales
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>
    /// Información del lugar seleccionado
    /// </summary>
    [Parameter] public PlaceAutocompleteValue Value
    {
        get { return _Value; }
        set
        {
            // Only a value that differs by the type's != operator replaces _Value, refreshes the
            // text and raises ValueChanged; the callback task is discarded, not awaited.
            if(_Value != value)
            {
                _Value = value;
                _Text = value.FormattedAddress;
                _ = ValueChanged.InvokeAsync(_Value);
            }
        }
    }
    /// <summary>
    /// Starts as an empty instance so the handlers that mutate Value in place have an object before
    /// any parameter is set.
    /// </summary>
    private PlaceAutocompleteValue _Value = new();

    /// <summary>
    /// Cliente de la API de Geolocatización
    /// </summary>
    [Inject] private GeolocationInterop GeolocationInterop { get; set; } = default!;

    /// <summary>
    /// Servicio de la API de Geolocatización
    /// </summary>
    [Inject] private PlaceAutocompleteInterop PlaceAutocompleteInterop { get; set; } = default!;

    private ElementReference _InputText;
    private DotNetObjectReference<PlaceAutocomplete>? _CurrentComponentReference;
    /// <summary>
    /// Instancia de JS
    /// </summary>
    private IJSObjectReference? _JsInstance;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender == true)
        {
            // Elapsed is raised on a timer thread, which is why Validate routes its work through
            // InvokeAsync.
            _ValidateTimer.Elapsed += (sender, e) => Validate();
            if(EditContext is not null) EditContext.OnValidationRequested += OnEditContext_OnValidationRequested;
            // Lets JavaScript invoke OnJSPlaceChanged on this instance; it is released at the end
            // of DisposeAsync.
            _CurrentComponentReference = DotNetObjectReference.Create(this);
            // Needs _InputText, which is only captured during rendering, so this must stay in the
            // firstRender branch.
            _JsInstance = await PlaceAutocompleteInterop.InitAsync(_InputText, _CurrentComponentReference);
        }

        return;
    }

    /// <summary>
    /// Se han recibido los datos del campo
    /// </summary>
    [JSInvokable]
    public async Task OnJSPlaceChanged(PlaceAutocompleteValue item)
    {
        // Writes into the existing Value object instead of assigning through the setter, so the
        // setter's inequality check is bypassed and ValueChanged is raised explicitly below with
        // the same instance.
        Value.Lat = item.Lat;
        Value.Lng = item.Lng;
        Value.FormattedAddress = item.FormattedAddress;
        _Text = item.FormattedAddress;
        await ValueChanged.InvokeAsync(Value);
        StartValidate();
    }

    private async Task OnChangeAsync()
    {
        //Se borrará la info si el texto está en blanco o es distinto al detectado por el campo de autocompletado ya que se podría haber seleccionado mediante el teclado
        var Formatted = Value.FormattedAddress?.Trim()?.Replace(" ", string.Empty) ?? string.Empty;
        var InputText = _Text?.Trim()?.Replace(" ", string.Empty);
        // Case and every space are ignored, e.g. "Calle Mayor 1" against typed "callemayor1" keeps
        // the place, but an edit to "Calle Mayor 2" clears coordinates and address; a null _Text
        // never equals and also clears.
        if(!Formatted.Equals(InputText, StringComparison.InvariantCultureIgnoreCase))
        {
            Value.Lat = null;
            Value.Lng = null;
            Value.FormattedAddress = string.Empty;
            await ValueChanged.InvokeAsync(Value);
        }
        StartValidate();
    }

    private void OnEditContext_OnValidationRequested(object? sender, ValidationRequestedEventArgs args)
    {
        StartValidate();
    }

    private void StartValidate()
    {
        // Stop then Start restarts the countdown rather than letting an earlier pending tick fire.
        _ValidateTimer.Stop();
        _ValidateTimer.Start();
    }

    private void Validate()
    {
        if(EditContext is not null)
        {
            // Runs on the component's dispatcher because the timer callback arrives off it, and
            // StateHasChanged must run there.
            _ = InvokeAsync(() => {
                // The field name is Id on the EditContext's model, so only validation messages
                // reported under that name mark this input invalid.
                var Identifier = EditContext.Field(Id);
                EditContext.NotifyFieldChanged(in Identifier);
                var IsValid = !EditContext.GetValidationMessages(Identifier).Any();
                // On success the geolocation error badge is also cleared below; on failure any
                // existing error stays visible.
                _CssValidation = IsValid ? "modified valid" : "invalid";
                if(IsValid)
                {
                    _CssValidation = "modified valid";
                    _CurrentPositionError = string.Empty;
                }
                else
                {
                    _CssValidation = "invalid";
                }
                StateHasChanged();
            });
        }
    }

    private async Task GetCurrentPositionAsync()
    {
        try
        {
            _CurrentPositionLoading = true;
            StateHasChanged();
            // The result carries either a Position or an Error; both are checked below.
            var Result = await GeolocationInterop.GetCurrentPositionAsync();
            if(Result is not null && Result.Position is not null)
            {
                // Reverse lookup of the coordinates to a locality; a null Item shows
                // LocalityNotFound and leaves Value unchanged.
                var Item = await PlaceAutocompleteInterop.GetCityAsync(Result.Position.Coords.Latitude, Result.Position.Coords.Longitude);
                if(Item is not null)
                {
                    _CurrentPositionError = string.Empty;
                    Value.Lat = Result.Position.Coords.Latitude;
                    Value.Lng = Result.Position.Coords.Longitude;
                    Value.FormattedAddress = Item.GetFullName();
                    _Text = Value.FormattedAddress;
                    await ValueChanged.InvokeAsync(Value);
                    StartValidate();
                }
                else
                {
                    _CurrentPositionError = Resources.PlaceAutocompleteResx.LocalityNotFound;
                }
            }
            else if(Result is not null && Result.Error is not null && Result.Error.Code == GeolocationPositionErrorCode.PERMISSION_DENIED)
            {
                // Only PERMISSION_DENIED gets its own message; any other error, or a null result,
                // falls through to GeolocationNotFound.
                _CurrentPositionError = Resources.PlaceAutocompleteResx.GeolocationPermissionDenied;
            }
            else
            {
                _CurrentPositionError = Resources.PlaceAutocompleteResx.GeolocationNotFound;
            }
        }
        catch (ObjectDisposedException)
        {
            // Same message as a failed lookup, but without logging.
            _CurrentPositionError = Resources.PlaceAutocompleteResx.LocalityNotFound;
        }
        catch (Exception Ex)
        {
            _CurrentPositionError = Resources.PlaceAutocompleteResx.LocalityNotFound;
            Logger.LogWarning(Ex, "Error on PlaceAutocomplete.GetCurrentPositionAsync");
        }
        finally
        {
            // Runs on every path, including exceptions, so the button is re-enabled and the
            // spinner removed.
            _CurrentPositionLoading = false;
            StateHasChanged();
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Releases the timer and the validation subscription before touching the JS side, which
        // may throw if the circuit is gone.
        _ValidateTimer.Dispose();
        if(EditContext is not null) EditContext.OnValidationRequested -= OnEditContext_OnValidationRequested;
        if (_JsInstance is not null)
        {
            try
            {
                // The JS object is asked to run its own dispose before its handle is released.
                await _JsInstance.InvokeVoidAsync("dispose");
                await _JsInstance.DisposeAsync();
            }
            catch(JSDisconnectedException)
            {
                //Al invocar el método Dispose se produce una excepción, ya que al finalizar la tarea realiza algo.
                //"System.Threading.Tasks.TaskCanceledException: A task was canceled. --->Microsoft.JSInterop.JSDisconnectedException: Could not send message over closed circuit."
            }
        }
        // Released last, after the JS instance that held it has been disposed.
        _CurrentComponentReference?.Dispose();
        return;
    }

    /// <summary>
    /// Genera el campo de texto, la etiqueta opcional y el botón de posición actual
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "input-group");
        // Without a Label the input is rendered bare; with one, it is wrapped in a form-floating
        // div followed by a Label component, and each branch uses its own sequence numbers.
        if (Label is null)
        {
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "text");
            builder.AddAttribute(4, "id", Id);
            // The validity class from Validate is appended so the input's styling follows the last
            // validation.
            builder.AddAttribute(5, "class", CssClass + " " + _CssValidation);
            builder.AddAttribute(6, "placeholder", Placeholder);
            builder.AddAttribute(7, "disabled", Disabled);
            // onchange fires when the browser commits the edit and runs OnChangeAsync, while the
            // oninput binder below keeps _Text current on every keystroke.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.AddMultipleAttributes(9, AdditionalAttributes);
            builder.AddAttribute(10, "value", BindConverter.FormatValue(_Text));
            builder.AddAttribute(11, "oninput", EventCallback.Factory.CreateBinder(this, text => _Text = text, _Text));
            // Marks "value" as the attribute the oninput binder updates, so the renderer treats
            // edits made in the browser as already applied.
            builder.SetUpdatesAttributeName("value");
            // The captured reference is what OnAfterRenderAsync passes to InitAsync.
            builder.AddElementReferenceCapture(12, reference => _InputText = reference);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "form-floating");
            builder.OpenElement(15, "input");
            builder.AddAttribute(16, "type", "text");
            builder.AddAttribute(17, "id", Id);
            builder.AddAttribute(18, "class", CssClass + " " + _CssValidation);
            builder.AddAttribute(19, "placeholder", Placeholder);
            builder.AddAttribute(20, "disabled", Disabled);
            builder.AddAttribute(21, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
            builder.AddMultipleAttributes(22, AdditionalAttributes);
            builder.AddAttribute(23, "value", BindConverter.FormatValue(_Text));
            builder.AddAttribute(24, "oninput", EventCallback.Factory.CreateBinder(this, text => _Text = text, _Text));
            builder.SetUpdatesAttributeName("value");
            builder.AddElementReferenceCapture(25, reference => _InputText = reference);
            builder.CloseElement();
            builder.OpenComponent<Label>(27);
            builder.AddComponentParameter(28, "For", Label);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenElement(29, "button");
        builder.AddAttribute(30, "type", "button");
        builder.AddAttribute(31, "class", "btn btn-dark position-relative p-0 d-flex justify-content-center align-items-center");
        builder.AddAttribute(32, "style", "width:42px;");
        builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetCurrentPositionAsync));
        // Also disabled while a lookup is running, so a second click cannot start an overlapping
        // request.
        builder.AddAttribute(34, "disabled", Disabled || _CurrentPositionLoading);
        if (_CurrentPositionLoading)
        {
            builder.OpenComponent<Spinner>(35);
            builder.AddComponentParameter(36, "Type", SpinnerType.BorderSM);
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(37, "<i class=\"bi bi-geo p-0 m-0\"></i>");
        }
        // The error appears as a badge positioned above the right edge of the button, and it is
        // rendered only for non-blank text.
        if (!string.IsNullOrWhiteSpace(_CurrentPositionError))
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "position-absolute badge text-bg-danger fw-normal");
            builder.AddAttribute(40, "style", "right:-1px; top:-26px;");
            builder.AddContent(41, _CurrentPositionError);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        // Styles the suggestion list classes (pac-*) used by the autocomplete dropdown; z-index
        // 1100 lifts the list above content with a lower stacking order.
        builder.AddMarkupContent(43, "<style>\r\n    .pac-container {\r\n        z-index: 1100;\r\n    }\r\n    .pac-item {\r\n        padding: 0.25rem;\r\n        font-size: 80%;\r\n        border: none;\r\n        font-family: inherit;\r\n    }\r\n    .pac-item-query {\r\n        font-size: 120%;\r\n        font-family: inherit;\r\n    }\r\n</style>");
    }
}
