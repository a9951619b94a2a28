using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components
{
	/// <summary>
	/// Display a ModalConfirm that returns a boolean value asynchronously.
	/// </summary>
	public partial class ModalConfirmSync : ComponentBase, IDisposable
	{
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
		/// Gets or sets whether the control will close when clicking on the backdrop.
		/// </summary>
		[Parameter]
		public bool CloseBtnOnBackdrop { get; set; }


        /* Properties */


		private ModalConfirm? _Modal;
		private ModalConfirmSyncOptions _Options = new ModalConfirmSyncOptions();
		private bool _IsLoading;
		private bool _Result;
		private CancellationTokenSource? _CancellationTokenSource;


		/* Rendering */


		/// <inheritdoc/>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			RenderFragment childContent = content => content.AddContent(14, new MarkupString(_Options.Text));

			builder.OpenComponent<ModalConfirm>(0);
			builder.AddComponentParameter(1, "Title", _Options.Title);
			builder.AddComponentParameter(2, "YesText", _Options.YesText);
			builder.AddComponentParameter(3, "NoText", _Options.NoText);
			builder.AddComponentParameter(4, "YesClick", EventCallback.Factory.Create(this, OnYesClickAsync));
			builder.AddComponentParameter(5, "YesCssClass", _Options.YesCssClass);
			builder.AddComponentParameter(16, "NoCssClass", _Options.NoCssClass);
			builder.AddComponentParameter(6, "Size", ModalSize.Default);
			builder.AddComponentParameter(7, "Disabled", _IsLoading);
			builder.AddComponentParameter(8, "CloseBtnOnBackdrop", CloseBtnOnBackdrop);
			builder.AddComponentParameter(9, "Hide", EventCallback.Factory.Create(this, OnHideAsync));
			builder.AddComponentParameter(10, "Hidden", EventCallback.Factory.Create(this, Hidden));
			builder.AddComponentParameter(11, "Show", EventCallback.Factory.Create(this, Show));
			builder.AddComponentParameter(12, "Shown", EventCallback.Factory.Create(this, Shown));
			builder.AddComponentParameter(13, "ChildContent", childContent);
			builder.AddComponentReferenceCapture(15, reference => _Modal = (ModalConfirm)reference);
			builder.CloseComponent();
		}


		/* Event handlers */


		private async Task OnHideAsync()
		{
			_CancellationTokenSource?.Cancel();
			await Hide.InvokeAsync();
		}

		private async Task OnYesClickAsync()
		{
			_IsLoading = true;
			_Result = true;

			StateHasChanged();

			_CancellationTokenSource?.Cancel();

			await Task.CompletedTask;
		}


		/* Public methods */


		/// <summary>
		/// Shows the modal confirm synchronously with the specified options and returns the result.
		/// </summary>
		/// <param name="options">The options for displaying the modal confirm.</param>
		/// <returns>The result of the modal confirm operation.</returns>
		public async Task<bool> ShowAsync(ModalConfirmSyncOptions options)
		{
			// Create new cancellation token source
			_CancellationTokenSource = new CancellationTokenSource();


			// Store options
			_Options = options;


            // Reset necessary variables and states
            _IsLoading = false;
			_Result = false;

			StateHasChanged();


			if (_Modal is null)
			{
				return false;
			}


			await _Modal.ShowAsync();

			try
			{
				await Task.Delay(-1, _CancellationTokenSource.Token);
			}
			catch
			{
			}


			return _Result;
		}

		/// <summary>
		/// Hides the modal confirm synchronously.
		/// </summary>
		public async Task HideAsync()
		{
			if (_Modal != null)
			{
				await _Modal.HideAsync();
			}
		}
    }


    partial class ModalConfirmSync
    {
		/// <inheritdoc cref="IDisposable"/>
		public void Dispose()
		{
			_CancellationTokenSource?.Dispose();
		}
	}
}
