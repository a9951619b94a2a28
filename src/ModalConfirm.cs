using ELDELIA.Blazor.Components.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ELDELIA.Blazor.Components
{
	/// <summary>
	/// Displays a modal with a confirm message
	/// </summary>
	public class ModalConfirm : ComponentBase
	{
		/// <summary>
		/// Event to raise when Yes or OK button is clicked
		/// </summary>
		[Parameter]
		public EventCallback YesClick { get; set; }

		/// <summary>
		/// Event to raise when No button is clicked
		/// </summary>
		[Parameter]
		public EventCallback NoClick { get; set; }

		/// <summary>
		/// Event raised when Hide is being performed
		/// </summary>
		[Parameter]
		public EventCallback Hide { get; set; }

		/// <summary>
		/// Event raised when Hide is performed
		/// </summary>
		[Parameter]
		public EventCallback Hidden { get; set; }

		/// <summary>
		/// Event raised when Show is being performed
		/// </summary>
		[Parameter]
		public EventCallback Show { get; set; }

		/// <summary>
		/// Event raised when Show is performed
		/// </summary>
		[Parameter]
		public EventCallback Shown { get; set; }

		/// <summary>
		/// Gets or sets the content to be rendered inside the Modal.
		/// </summary>
		[Parameter]
		public RenderFragment? ChildContent { get; set; }

		/// <summary>
		/// Gets or sets the footer content to be rendered inside the Modal.
		/// </summary>
		[Parameter]
		public RenderFragment? FooterContent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to force the default footer content.
		/// </summary>
		[Parameter]
		public bool? ForceDefaultFooterContent { get; set; }

		/// <summary>
		/// Gets or sets the title of the Modal.
		/// </summary>
		[Parameter]
		public string Title { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the text for the Yes button. Default is "Yes".
		/// </summary>
		[Parameter]
		public string YesText { get; set; } = ModalConfirmResx.Yes;

		/// <summary>
		/// Gets or sets the CSS class for the Yes button.
		/// </summary>
		[Parameter]
		public string YesCssClass { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the text for the No button. Default is "No".
		/// </summary>
		[Parameter]
		public string NoText { get; set; } = ModalConfirmResx.No;

		/// <summary>
		/// Gets or sets the CSS class for the No button.
		/// </summary>
		[Parameter]
		public string NoCssClass { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the size of the Modal. Default is <see cref="ModalSize.Default"/>.
		/// </summary>
		[Parameter]
		public ModalSize Size { get; set; } = ModalSize.Default;

		/// <summary>
		/// Gets or sets the fullscreen display type of the modal.
		/// </summary>
		[Parameter]
		public ModalFullscreen Fullscreen { get; set; }

		/// <summary>
		/// Gets or sets whether the modal body will be scrollable or not.
		/// </summary>
		[Parameter]
		public ModalScrollable Scrollable { get; set; }

		/// <summary>
		/// Gets or sets whether the control is disabled.
		/// </summary>
		[Parameter]
		public bool Disabled { get; set; }

		/// <summary>
		/// Gets or sets whether the control will close when clicking on the backdrop.
		/// </summary>
		[Parameter]
		public bool CloseBtnOnBackdrop { get; set; }


		/* Properties */


		private Modal? _Modal;
		private bool _IsLoading;


		/* Rendering */


		/// <inheritdoc/>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			RenderFragment childContent = content =>
			{
				content.OpenElement(10, "div");
				content.AddAttribute(11, "class", "modal-content");

				// Header
				content.OpenElement(12, "div");
				content.AddAttribute(13, "class", "modal-header");
				content.OpenElement(14, "h5");
				content.AddAttribute(15, "class", "modal-title");
				content.AddContent(16, Title);
				content.CloseElement();
				content.AddMarkupContent(17, "<button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Close\"></button>");
				content.CloseElement();

				// Body
				content.OpenElement(19, "div");
				content.AddAttribute(20, "class", "modal-body");
				if (ChildContent != null)
				{
					content.AddContent(21, ChildContent);
				}
				content.CloseElement();

				// Footer
				content.OpenElement(23, "div");
				content.AddAttribute(24, "class", "modal-footer");
				if (FooterContent is null || ForceDefaultFooterContent == true)
				{
					content.OpenElement(25, "button");
					content.AddAttribute(26, "type", "button");
					content.AddAttribute(27, "class", "btn btn-dark " + NoCssClass);
					content.AddAttribute(28, "disabled", Disabled || _IsLoading);
					content.AddAttribute(29, "data-bs-dismiss", "modal");
					content.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NoClick));
					content.AddContent(31, NoText);
					content.CloseElement();

					content.OpenComponent<Button>(33);
					content.AddComponentParameter(34, "Type", "button");
					content.AddComponentParameter(35, "CssClass", "btn btn-primary " + YesCssClass);
					content.AddComponentParameter(36, "Disabled", Disabled || _IsLoading);
					content.AddComponentParameter(37, "IsLoading", _IsLoading);
					content.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnYesClick));
					content.AddComponentParameter(39, "ChildContent", new RenderFragment(text => text.AddContent(40, YesText)));
					content.CloseComponent();
				}
				else
				{
					content.AddContent(41, FooterContent);
				}
				content.CloseElement();

				content.CloseElement();
			};

			builder.OpenComponent<Modal>(0);
			builder.AddComponentParameter(1, "Size", Size);
			builder.AddComponentParameter(2, "Fullscreen", Fullscreen);
			builder.AddComponentParameter(3, "Scrollable", Scrollable);
			builder.AddComponentParameter(4, "Hide", EventCallback.Factory.Create(this, Hide));
			builder.AddComponentParameter(5, "Hidden", EventCallback.Factory.Create(this, Hidden));
			builder.AddComponentParameter(6, "Show", EventCallback.Factory.Create(this, Show));
			builder.AddComponentParameter(7, "Shown", EventCallback.Factory.Create(this, Shown));
			builder.AddComponentParameter(8, "CloseBtnOnBackdrop", CloseBtnOnBackdrop);
			builder.AddComponentParameter(9, "ChildContent", childContent);
			builder.AddComponentReferenceCapture(42, reference => _Modal = (Modal)reference);
			builder.CloseComponent();
		}


		/* Event handlers */


		private async Task OnYesClick()
		{
			try
			{
				_IsLoading = true;
				StateHasChanged();

				await YesClick.InvokeAsync();
			}
			catch
			{
				throw;
			}
			finally
			{
				_IsLoading = false;
			}
		}


		/* Public methods */


		/// <summary>
		/// Shows the modal with the specified parameters.
		/// </summary>
		public async Task ShowAsync()
		{
			if (_Modal != null)
			{
				await _Modal.ShowAsync();
			}
		}

		/// <summary>
		/// Hides the modal.
		/// </summary>
		public async Task HideAsync()
		{
			if (_Modal != null)
			{
				await _Modal.HideAsync();
			}
		}

		/// <summary>
		/// Toggles the modal's visibility.
		/// </summary>
		public async Task ToggleAsync()
		{
			if (_Modal != null)
			{
				await _Modal.ToggleAsync();
			}
		}
	}
}
