/*
 * Code-behind for a two-step phone-change modal. The first step checks only the phone number, with
 * PhoneAttribute, and asks IdentityService to generate a token. If that succeeds,
 * DisplayValidationToken turns on and the token input gets focus. The second step validates the
 * whole form through the wrapped ModalFormConfirm and passes Model to the Change callback. Each
 * remote call sets _IsLoading and calls StateHasChanged before awaiting, then clears both in a
 * finally block. Show, hide, toggle, reset and error display all go to _ModalFormConfirm, and each
 * call is skipped while that reference is null.
 */
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace ELDELIA.Blazor.Components
{
    public partial class ChangePhoneModal
    {

        #region FIELDS

        /// <summary>
        /// Wrapped form modal. Every use is null-conditional or null-checked, so calls made while
        /// it is unset do nothing.
        /// </summary>
        private ModalFormConfirm<PhoneModel> _ModalFormConfirm;

        /// <summary>
        /// True only while a token request or the Change callback is awaited. Each path clears it
        /// in finally.
        /// </summary>
        private bool _IsLoading;

        /// <summary>
        /// Token input that receives focus once the token step is displayed.
        /// </summary>
        private InputText _InputToken;

        #endregion FIELDS

        #region INJECTS

        [Inject]
        private IdentityService IdentityService { get; set; }

        #endregion INJECTS

        #region PARAMETERS

        [Parameter]
        public EventCallback<PhoneModel> Change { get; set; }

        [Parameter]
        public bool ValidationSummaryEnabled { get; set; } = true;

        [Parameter]
        public PhoneModel Model { get; set; } = new PhoneModel();

        /// <summary>
        /// Passed unchanged to IdentityService.GeneratePhoneNumberTokenAsync together with the
        /// phone number.
        /// </summary>
        [Parameter]
        public string GeneratePhoneNumberTokenUri { get; set; } = "Identity/GeneratePhoneNumberToken?phoneNumber={0}";

        #endregion PARAMETERS

        /// <summary>
        /// Set true only after a successful token request. OnBackClickAsync and OnShow set it back
        /// to false.
        /// </summary>
        public bool DisplayValidationToken { get; set; }

        private async Task OnBackClickAsync()
        {
            _ModalFormConfirm?.Reset();

            DisplayValidationToken = false;

            await Task.CompletedTask;
        }

        private async Task OnNextClickAsync()
        {
            _ModalFormConfirm?.Reset();

            // Only PhoneNumber is checked here, not the whole form, because the token has not been
            // entered yet.
            var isValid = !string.IsNullOrWhiteSpace(Model.PhoneNumber) && new PhoneAttribute().IsValid(Model.PhoneNumber);

            if (!isValid)
            {
                // Reads the Display name of PhoneModel.PhoneNumber. First() throws if that
                // property has no DisplayAttribute.
                var name = typeof(PhoneModel).GetProperty(nameof(Model.PhoneNumber))!.GetCustomAttributes(typeof(DisplayAttribute), true).Cast<DisplayAttribute>().First().GetName();

                // An empty or whitespace number picks the Required message, and anything else
                // picks the Phone message. The display name fills the message's placeholder.
                DisplayErrors(nameof(Model.PhoneNumber), string.Format(string.IsNullOrWhiteSpace(Model.PhoneNumber) ? Models.Resources.ValidationAttributeResx.Required : Models.Resources.ValidationAttributeResx.Phone, name));

                return;
            }

            try
            {
                _IsLoading = true;

                // Renders the loading state before the await, so it shows while the request runs.
                StateHasChanged();

                var result = await IdentityService.GeneratePhoneNumberTokenAsync(Model.PhoneNumber, GeneratePhoneNumberTokenUri);

                if (result.Succeeded)
                {
                    DisplayValidationToken = true;
                }
                else
                {
                    DisplayErrors(result);
                }
            }
            catch
            {
                // Any exception from the request is replaced by a generic retry message, and its
                // details are not shown.
                DisplayErrors(Models.Resources.ValidationAttributeResx.UnknownErrorRetryLater);
            }
            finally
            {
                _IsLoading = false;

                StateHasChanged();

                if (DisplayValidationToken)
                {
                    // Yields so that a render can run first. Without it, the token input may not
                    // exist yet when focus is requested.
                    await Task.Delay(1);

                    // Focus is not awaited, and a missing input or element skips it.
                    _ = _InputToken?.Element?.FocusAsync();
                }
            }
        }

        private async Task OnValidateClickAsync()
        {
            // A false result or a null modal leaves the method without calling Change.
            if (_ModalFormConfirm?.Validate() ?? false)
            {
                try
                {
                    _IsLoading = true;

                    StateHasChanged();

                    await Change.InvokeAsync(Model);
                }
                catch
                {
                    DisplayErrors(Models.Resources.ValidationAttributeResx.UnknownErrorRetryLater);
                }
                finally
                {
                    _IsLoading = false;

                    StateHasChanged();
                }
            }
        }

        /// <summary>
        /// Every time the modal is shown, it restarts at the phone step.
        /// </summary>
        private void OnShow()
        {
            DisplayValidationToken = false;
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
        /// The overloads below only forward to the wrapped modal.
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
        /// Rewrites error codes in place so that errors attach to fields. Any code containing
        /// "PhoneNumber", ignoring case, becomes "PhoneNumber", and then any code containing
        /// "Token" becomes "Token". For example, "PhoneNumberToken" becomes "PhoneNumber" first and
        /// then no longer contains "Token", so it stays on PhoneNumber. "InvalidToken" becomes
        /// "Token".
        /// </summary>
        public void DisplayErrors(IdentityResultModel result)
        {
            if (!result.Succeeded)
            {
                foreach (var error in result.Errors)
                {
                    if (error.Code.Contains(nameof(Model.PhoneNumber), StringComparison.InvariantCultureIgnoreCase))
                    {
                        error.Code = nameof(Model.PhoneNumber);
                    }

                    if (error.Code.Contains(nameof(Model.Token), StringComparison.InvariantCultureIgnoreCase))
                    {
                        error.Code = nameof(Model.Token);
                    }
                }
            }

            _ModalFormConfirm?.DisplayErrors(result);
        }
    }
}
