/*
 * Code-behind for a username-change confirmation modal. Confirming sets _IsLoading, re-renders and
 * passes Model to the Change callback. Exceptions from that callback propagate to the caller.
 * Show, hide and toggle, plus the error overloads, forward to the wrapped ModalFormConfirm, and
 * each does nothing while that reference is null.
 */
using ELDELIA.Blazor.Components.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELDELIA.Blazor.Components
{
    public partial class ChangeUsernameModal
    {
        #region FIELDS

        /// <summary>
        /// Wrapped form modal. Every use checks it for null first.
        /// </summary>
        private ModalFormConfirm<ChangeUsernameModel> _ModalFormConfirm;

        /// <summary>
        /// True only while the Change callback is awaited.
        /// </summary>
        private bool _IsLoading;

        #endregion FIELDS

        #region PARAMETERS

        [Parameter]
        public EventCallback<ChangeUsernameModel> Change { get; set; }

        [Parameter]
        public bool ValidationSummaryEnabled { get; set; } = true;

        [Parameter]
        public ChangeUsernameModel Model { get; set; } = new ChangeUsernameModel();

        #endregion PARAMETERS

        /// <summary>
        /// Calls Change with no form validation beforehand. After the finally block, _IsLoading is
        /// false, but nothing here triggers a new render to show that.
        /// </summary>
        private async Task OnYesClickAsync()
        {
            try
            {
                _IsLoading = true;

                StateHasChanged();

                await Change.InvokeAsync(Model);
            }
            catch
            {
                // Rethrows with the original stack. The finally block still clears _IsLoading
                // first.
                throw;
            }
            finally
            {
                _IsLoading = false;
            }
        }

        /// <summary>
        /// Show this modal
        /// </summary>
        /// <returns></returns>
        public async Task ShowAsync()
        {
            if (_ModalFormConfirm != null)
            {
                await _ModalFormConfirm.ShowAsync();
            }
        }

        /// <summary>
        /// Hide this modal
        /// </summary>
        /// <returns></returns>
        public async Task HideAsync()
        {
            if (_ModalFormConfirm != null)
            {
                await _ModalFormConfirm.HideAsync();
            }
        }

        /// <summary>
        /// Toggle this modal
        /// </summary>
        /// <returns></returns>
        public async Task ToggleAsync()
        {
            if (_ModalFormConfirm != null)
            {
                await _ModalFormConfirm.ToggleAsync();
            }
        }

        /// <summary>
        /// These overloads only forward to the wrapped modal.
        /// </summary>
        public void DisplayErrors(Dictionary<string, List<string>> errors)
        {
            _ModalFormConfirm?.DisplayErrors(errors);
        }

        public void DisplayErrors(Dictionary<string, string> errors)
        {
            _ModalFormConfirm?.DisplayErrors(errors);
        }

        public void DisplayErrors(string key, string message)
        {
            _ModalFormConfirm?.DisplayErrors(key, message);
        }

        public void DisplayErrors(string message)
        {
            _ModalFormConfirm?.DisplayErrors(message);
        }

        public void DisplayErrors(Exception ex)
        {
            _ModalFormConfirm?.DisplayErrors(ex);
        }

        /// <summary>
        /// Maps any code containing "Username", ignoring case, to exactly "Username", so that the
        /// error attaches to that field. For example, "DuplicateUserName" becomes "Username". The
        /// result's error objects are changed in place before they are displayed.
        /// </summary>
        public void DisplayErrors(IdentityResultModel result)
        {
            if (!result.Succeeded)
            {
                foreach (var error in result.Errors)
                {
                    if (error.Code.Contains(nameof(Model.Username), StringComparison.InvariantCultureIgnoreCase))
                    {
                        error.Code = nameof(Model.Username);
                    }
                }
            }

            _ModalFormConfirm?.DisplayErrors(result);
        }
    }
}
