using ELDELIA.Blazor.Components.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ELDELIA.Blazor.Components
{
	/// <summary>
	/// Displays a modal with a form that contains parameter model <typeparamref name="T"/>
	/// </summary>
	public partial class ModalFormConfirm<T> : ComponentBase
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
		/// Gets or sets whether the validation summary is enabled.
		/// </summary>
		[Parameter]
		public bool ValidationSummaryEnabled { get; set; } = true;

		/// <summary>
		/// Gets or sets whether the control will close when clicking on the backdrop.
		/// </summary>
		[Parameter]
		public bool CloseBtnOnBackdrop { get; set; }

		/// <summary>
		/// Gets or sets the model instance.
		/// </summary>
		[Parameter]
		public T? Model { get; set; }

		/// <summary>
		/// Gets whether the parameter is being submitted.
		/// </summary>
		public bool IsLoading { get; private set; }


        /* Properties */


        private ModalConfirm? _ModalConfirm;
        private Form<T>? _Form;


		/* Rendering */


		/// <inheritdoc/>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			RenderFragment<T> formContent = context => inner =>
			{
				if (ChildContent != null)
				{
					inner.AddContent(25, ChildContent);
				}
			};

			RenderFragment childContent = content =>
			{
				content.OpenComponent<Form<T>>(19);
				content.AddComponentParameter(20, "Model", Model);
				content.AddComponentParameter(21, "FormName", "ModalFormConfirm");
				content.AddComponentParameter(22, "ValidationSummaryEnabled", ValidationSummaryEnabled);
				content.AddComponentParameter(23, "OnValidSubmit", EventCallback.Factory.Create(this, OnSubmitAsync));
				content.AddComponentParameter(24, "Content", formContent);
				content.AddComponentReferenceCapture(26, reference => _Form = (Form<T>)reference);
				content.CloseComponent();
			};

			RenderFragment footerContent = footer =>
			{
				if (FooterContent != null)
				{
					footer.AddContent(28, FooterContent);
				}
			};

			builder.OpenComponent<ModalConfirm>(0);
			builder.AddComponentParameter(1, "ForceDefaultFooterContent", FooterContent == null);
			builder.AddComponentParameter(2, "Size", Size);
			builder.AddComponentParameter(3, "Fullscreen", Fullscreen);
			builder.AddComponentParameter(4, "Scrollable", Scrollable);
			builder.AddComponentParameter(5, "Hide", EventCallback.Factory.Create(this, Hide));
			builder.AddComponentParameter(6, "Hidden", EventCallback.Factory.Create(this, Hidden));
			builder.AddComponentParameter(7, "Show", EventCallback.Factory.Create(this, Show));
			builder.AddComponentParameter(8, "Shown", EventCallback.Factory.Create(this, Shown));
			builder.AddComponentParameter(9, "Title", Title);
			builder.AddComponentParameter(10, "YesText", YesText);
			builder.AddComponentParameter(11, "YesCssClass", YesCssClass);
			builder.AddComponentParameter(12, "NoText", NoText);
			builder.AddComponentParameter(13, "NoCssClass", NoCssClass);
			builder.AddComponentParameter(14, "YesClick", EventCallback.Factory.Create(this, OnYesClickAsync));
			builder.AddComponentParameter(15, "NoClick", EventCallback.Factory.Create(this, OnNoClickAsync));
			builder.AddComponentParameter(16, "Disabled", Disabled);
			builder.AddComponentParameter(17, "CloseBtnOnBackdrop", CloseBtnOnBackdrop);
			builder.AddComponentParameter(18, "ChildContent", childContent);
			builder.AddComponentParameter(27, "FooterContent", footerContent);
			builder.AddComponentReferenceCapture(29, reference => _ModalConfirm = (ModalConfirm)reference);
			builder.CloseComponent();
		}


        /* Event handling */


        private async Task OnYesClickAsync()
		{
			// Do not proceed if form is not valid
			if (!(_Form?.Validate() ?? false))
			{
				return;
			}


			await OnSubmitAsync();
		}

		private async Task OnNoClickAsync()
		{
			try
			{
				await NoClick.InvokeAsync();
			}
			catch
			{
				throw;
			}
		}

		private async Task OnSubmitAsync()
		{
			try
			{
				IsLoading = true;
				StateHasChanged();

				await YesClick.InvokeAsync();
			}
			catch
			{
				_Form?.DisplayErrors(Models.Resources.ValidationAttributeResx.UnknownErrorRetryLater);
			}
			finally
			{
				IsLoading = false;
			}
		}


		/* Public methods */


		/// <summary>
		/// Validates the current state of the form.
		/// </summary>
		/// <returns><see langword="True"/> if the form is valid; otherwise, <see langword="false"/>.</returns>
		public bool Validate()
		{
			return _Form?.Validate() ?? false;
		}

		/// <summary>
		/// Resets the form to its initial state.
		/// </summary>
		public void Reset()
		{
			_Form?.Reset();
		}

		/// <summary>
		/// Shows the modal with the specified parameters.
		/// </summary>
		public async Task ShowAsync()
		{
			if (_ModalConfirm != null)
			{
				await _ModalConfirm.ShowAsync();
			}
		}

		/// <summary>
		/// Hides the modal.
		/// </summary>
		public async Task HideAsync()
		{
			if (_ModalConfirm != null)
			{
				await _ModalConfirm.HideAsync();
			}
		}

		/// <summary>
		/// Toggles the modal's visibility.
		/// </summary>
		public async Task ToggleAsync()
		{
			if (_ModalConfirm != null)
			{
				await _ModalConfirm.ToggleAsync();
			}
		}		
	}


	/* Function wrapper */


	partial class ModalFormConfirm<T>
	{
		/// <summary>
		/// Displays details of error in the form
		/// </summary>
		public void DisplayErrors(Dictionary<string, List<string>> errors)
		{
			_Form?.DisplayErrors(errors);
		}

		/// <summary>
		/// Displays details of error in the form
		/// </summary>
		public void DisplayErrors(Dictionary<string, string> errors)
		{
			_Form?.DisplayErrors(errors);
		}

		/// <summary>
		/// Displays details of error in the form
		/// </summary>
		public void DisplayErrors(string key, string message)
		{
			_Form?.DisplayErrors(key, message);
		}

		/// <summary>
		/// Displays details of error in the form
		/// </summary>
		public void DisplayErrors(string message)
		{
			_Form?.DisplayErrors(message);
		}

		/// <summary>
		/// Displays details of error in the form
		/// </summary>
		public void DisplayErrors(Exception ex)
		{
			_Form?.DisplayErrors(ex);
		}

		/// <summary>
		/// Displays details of error in the form based on an identity result
		/// </summary>
		public void DisplayErrors(Models.IdentityResultModel? result)
		{
			_Form?.DisplayErrors(result);
		}
	}
}
