/*
 * Confirmation dialog for blocking a user: it forwards show, hide and toggle calls to a held
 * ModalConfirm and runs the parent's YesClick callback while a loading flag is set.
 */
using ELDELIA.Blazor.Components.Models;
using Microsoft.AspNetCore.Components;

namespace ELDELIA.Blazor.Components
{
    public partial class BlockUserModal : ComponentBase
    {
        [Parameter]
        public EventCallback YesClick { get; set; }

        [Parameter]
        public BlockUserModel User { get; set; } = new BlockUserModel();


        /// <summary>
        /// Each public method checks this reference for null first, so show, hide and toggle do
        /// nothing until it is assigned.
        /// </summary>
        private ModalConfirm? _ModalConfirm;


        private bool _IsLoading = false;

        private async Task OnYesClick()
        {
            try
            {
                _IsLoading = true;
                // Re-renders before awaiting the callback so the loading state shows while the
                // parent's work runs.
                StateHasChanged();

                await YesClick.InvokeAsync();
            }
            catch
            {
                throw;
            }
            finally
            {
                // Reset in finally, so the flag clears whether the callback completes or throws.
                _IsLoading = false;
            }
        }


        /// <summary>
        /// Shows the modal.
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
}
