using ELDELIA.Blazor.JSInterop.Permission;
using ELDELIA.Blazor.JSInterop.PushManager;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components;

public class PushManager : ComponentBase
{
	/// <summary>
	/// Interop para el api PushManager de JavaScript
	/// </summary>
	[Inject] private PushManagerInterop PushManagerInterop { get; set; } = default!;

	[Parameter] public EventCallback<PushSubscription?> Subscribe { get; set; }

	[Parameter] public EventCallback<PushSubscription?> Unsubscribe { get; set; }

	/// <summary>
	/// ClavePublica del servidor
	/// </summary>
	[Parameter] public string PushServerKey { get; set; } = string.Empty;

	private Modal? _Modal;
	private bool _ModalVisibility = true; //Con true como inicial se le coloca la animación que luego la vas a quitar delante cuando quieras mostrarlo
	private bool _IsSupported = true;
	private PermissionState? _Permission;
	private PushSubscription? _PushSubscription;

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (firstRender == true)
		{
			await InitAsync();
		}
		return;
	}

	/// <summary>
	/// Inicializa los valores de soporte, permiso y subscripción
	/// </summary>
	/// <returns>true si existe una subscripción</returns>
	private async Task<bool> InitAsync()
	{
		_IsSupported = await PushManagerInterop.IsSupportedAsync();
		_Permission = _IsSupported ? await PushManagerInterop.PermissionStateAsync() : null;
		_PushSubscription = _Permission == PermissionState.Granted ? await PushManagerInterop.GetSubscriptionAsync() : default;
		return _PushSubscription is not null;
	}

	/// <summary>
	/// Solicita subscribirse a las notificaciones
	/// Si no se han obtenido los permisos de notificación y se ha solicitado se abrirá un modal avisando de solicitar los permisos en el navegador, el cual debe cerrarse mediante JS, por lo que se debe reestablecer la página en dicho caso
	/// </summary>
	public async Task SubscribeAsync()
	{
		try
		{
			await InitAsync();
			if (!_IsSupported || _Permission == PermissionState.Denied)
			{
				ShowModalAsync();
			}
			else if (_Permission == PermissionState.Granted)
			{
				_PushSubscription ??= await PushManagerInterop.SubscribeAsync(PushServerKey);
				await Subscribe.InvokeAsync(_PushSubscription);
			}
			else if (_Permission == PermissionState.Prompt)
			{
				try
				{
					ShowModalAsync();
					_PushSubscription = await PushManagerInterop.SubscribeAsync(PushServerKey);
					await HideModalAsync();
					await Subscribe.InvokeAsync(_PushSubscription);
				}
				catch (Microsoft.JSInterop.JSException) //Cancela la espera del JS cuando se lanza. Cancelar la espera no debería lanzar excepción de ningún tipo pero las de tipo JSException; https://github.com/dotnet/aspnetcore/blob/main/src/Components/WebAssembly/WebAssembly/src/Services/WebAssemblyJSRuntime.cs#L98
				{
				}
				finally
				{
					await HideModalAsync();
					await Task.Delay(200); //Es necesario porque el modal todavía se muestra unos microsegundos
				}
			}
		}
		finally
		{
			await InitAsync();
			StateHasChanged();
		}
	}

	/// <summary>
	/// Solicita la desubscripción del servicio de notificaciones
	/// </summary>
	public async Task UnsubscribeAsync()
	{
		try
		{
			await InitAsync();
			if(_PushSubscription is not null)
			{
				await Unsubscribe.InvokeAsync(_PushSubscription);
				await PushManagerInterop.UnsubscribeAsync();
				_PushSubscription = null;
			}
		}
		finally
		{
			await InitAsync();
			StateHasChanged();
		}
	}

	/// <summary>
	/// Muestra la ventana modal
	/// </summary>
	private async Task ShowModalAsync()
	{
		StateHasChanged();
		if (_Modal is not null) await _Modal.ShowAsync();
	}

	/// <summary>
	/// Esconde la ventana modal
	/// </summary>
	private async Task HideModalAsync()
	{
		if (_Modal is not null) await _Modal.HideAsync();
	}

	/// <summary>
	/// Genera la ventana modal con la información del estado de las notificaciones
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Modal>(0);
		builder.AddComponentParameter(1, "Size", ModalSize.Default);
		builder.AddComponentParameter(2, "Fullscreen", ModalFullscreen.None);
		builder.AddComponentParameter(3, "Scrollable", ModalScrollable.Default);
		builder.AddComponentParameter(4, "Visibility", _ModalVisibility);
		builder.AddComponentParameter(5, "StaticBackdrop", true);
		builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenElement(7, "div");
			content.AddAttribute(8, "class", "modal-content");
			content.AddAttribute(9, "style", "background-color:" + (_Permission == PermissionState.Prompt ? "#efefef" : "white") + ";");
			if (_Permission != PermissionState.Prompt)
			{
				content.OpenElement(10, "div");
				content.AddAttribute(11, "class", "modal-header");
				content.OpenElement(12, "h5");
				content.AddAttribute(13, "class", "modal-title");
				if (_IsSupported)
				{
					if (_Permission == PermissionState.Denied)
					{
						content.OpenElement(14, "span");
						content.AddAttribute(15, "class", "text-danger");
						content.AddContent(16, Resources.PushManagerResx.TitleBlocked);
						content.CloseElement();
					}
					else
					{
						content.AddContent(17, Resources.PushManagerResx.Title);
					}
				}
				else
				{
					content.OpenElement(18, "span");
					content.AddAttribute(19, "class", "text-danger");
					content.AddContent(20, Resources.PushManagerResx.TitleUnsupported);
					content.CloseElement();
				}
				content.CloseElement();
				content.AddMarkupContent(21, "<button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Close\"></button>");
				content.CloseElement();
			}
			content.OpenElement(22, "div");
			content.AddAttribute(23, "class", "modal-body");
			if (_IsSupported)
			{
				if (_Permission == PermissionState.Denied)
				{
					content.AddContent(24, Resources.PushManagerResx.InfoDenied);
				}
				else if (_Permission == PermissionState.Granted)
				{
					content.OpenElement(25, "span");
					content.AddAttribute(26, "class", "text-success");
					content.AddContent(27, Resources.PushManagerResx.InfoGranted);
					content.CloseElement();
				}
				else if (_Permission == PermissionState.Prompt)
				{
					content.OpenElement(28, "div");
					content.OpenElement(29, "p");
					content.AddContent(30, (MarkupString)Resources.PushManagerResx.InfoDefault);
					content.CloseElement();
					content.OpenElement(32, "p");
					content.AddAttribute(33, "class", "small");
					content.AddContent(34, Resources.PushManagerResx.InfoDefaultAllowNotFound);
					content.CloseElement();
					content.CloseElement();
				}
			}
			else
			{
				content.AddContent(35, Resources.PushManagerResx.InfoUnsupported);
			}
			content.CloseElement();
			if (_Permission != PermissionState.Prompt)
			{
				content.OpenElement(36, "div");
				content.AddAttribute(37, "class", "modal-footer");
				content.OpenElement(38, "button");
				content.AddAttribute(39, "type", "button");
				content.AddAttribute(40, "class", "btn btn-dark");
				content.AddAttribute(41, "data-bs-dismiss", "modal");
				content.AddContent(42, Resources.PushManagerResx.Close);
				content.CloseElement();
				content.CloseElement();
			}
			content.CloseElement();
		}));
		builder.AddComponentReferenceCapture(43, component => _Modal = (Modal)component);
		builder.CloseComponent();
	}
}
