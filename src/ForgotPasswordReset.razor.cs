using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ELDELIA.Blazor.Components.Services;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Resources;
using static ELDELIA.Blazor.Components.Models.Resources.ValidationAttributeResx;

namespace ELDELIA.Blazor.Components
{
    /// <summary>
    /// Represents the ForgotPasswordReset Blazor component, which provides a UI for resetting a forgotten password within an application.
    /// </summary>
    /// <remarks>
    /// The ForgotPasswordReset component allows users to reset their password by providing required information, such as a token and email. 
    /// It handles validation, navigation, and error display, along with managing the form submission state.
    /// </remarks>
    public class ForgotPasswordReset : ComponentBase
    {
        /// <summary>
        /// Indicates whether the component is in a loading state, preventing multiple submissions.
        /// </summary>
        private bool _IsLoading = false;

        /// <summary>
        /// Reference to the form instance used within this component for processing and validation.
        /// </summary>
        private Form<ForgotPasswordResetModel> _Form = default!;

        /// <summary>
        /// Gets or sets the event callback invoked when the user submits password reset information.
        /// </summary>
        [Parameter] public EventCallback OnReset { get; set; }

        /// <summary>
        /// Gets or sets the model representing the user's data and token for password reset.
        /// </summary>
        [Parameter] public ForgotPasswordResetModel Model { get; set; } = new ForgotPasswordResetModel();

        /// <summary>
        /// Gets or sets a value indicating whether to display validation errors above the form.
        /// </summary>
        [Parameter] public bool ValidationSummaryEnabled { get; set; } = true;

        /// <summary>
        /// Service for managing and manipulating query parameters in the URL.
        /// </summary>
        [Inject] private HelperService HelperService { get; set; } = default!;

        /// <summary>
        /// Service used for navigation within the application.
        /// </summary>
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Renders the password form with its submit button.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Form<ForgotPasswordResetModel>>(0);
            builder.AddComponentParameter(1, "Model", Model);
            builder.AddComponentParameter(2, "FormName", "ForgotPasswordReset");
            builder.AddComponentParameter(3, "ValidationSummaryEnabled", ValidationSummaryEnabled);
            builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create(this, OnSubmitAsync));
            builder.AddAttribute(5, "Content", (RenderFragment<ForgotPasswordResetModel>)(context => content =>
            {
                content.OpenComponent<Password>(6);
                content.AddComponentParameter(7, "Model", Model);
                content.AddComponentParameter(8, "Disabled", _IsLoading);
                content.CloseComponent();
            }));
            builder.AddAttribute(9, "Footer", (RenderFragment<ForgotPasswordResetModel>)(context => footer =>
            {
                footer.OpenElement(10, "div");
                footer.AddAttribute(11, "class", "form-group text-center my-4");
                footer.OpenComponent<Button>(12);
                footer.AddComponentParameter(13, "Type", "submit");
                footer.AddComponentParameter(14, "CssClass", "btn btn-primary event-reset-password");
                footer.AddComponentParameter(15, "Disabled", _IsLoading);
                footer.AddComponentParameter(16, "IsLoading", _IsLoading);
                footer.AddAttribute(17, "ChildContent", (RenderFragment)(buttonContent => buttonContent.AddContent(18, ForgotPasswordResetResx.UpdatePassword)));
                footer.CloseComponent();
                footer.CloseElement();
            }));
            builder.AddComponentReferenceCapture(19, value => _Form = (Form<ForgotPasswordResetModel>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Initializes the component and assigns values from query parameters to the model.
        /// </summary>
        protected override void OnInitialized()
        {
            Model.Token = HelperService.GetQueryParam(nameof(Model.Token), string.Empty);
            Model.Email = HelperService.GetQueryParam(nameof(Model.Email), string.Empty);
        }

        /// <summary>
        /// Asynchronously handles the form submission, invoking the password reset callback and managing the loading state.
        /// </summary>
        /// <returns>An asynchronous task that completes when the password reset request is processed.</returns>
        /// <remarks>
        /// This method sets the loading state, simulates a delay for UI responsiveness, and invokes the OnReset callback.
        /// Error handling is included to display user-friendly error messages if submission fails.
        /// </remarks>
        private async Task OnSubmitAsync()
        {
            _IsLoading = true;
            await Task.Delay(1);
            try
            {
                await OnReset.InvokeAsync();
            }
            catch
            {
                DisplayErrors(UnknownErrorRetryLater);
            }
            finally
            {
                _IsLoading = false;
            }
        }

        /// <summary>
        /// Displays validation errors on the form, providing specific feedback to users about submission issues.
        /// </summary>
        /// <param name="errors">A dictionary of field names and associated error messages.</param>
        public void DisplayErrors(Dictionary<string, List<string>> errors)
        {
            _Form?.DisplayErrors(errors);
        }

        /// <summary>
        /// Displays validation errors on the form, providing specific feedback to users about submission issues.
        /// </summary>
        /// <param name="errors">A dictionary of field names and associated error messages.</param>
        public void DisplayErrors(Dictionary<string, string> errors)
        {
            _Form?.DisplayErrors(errors);
        }

        /// <summary>
        /// Displays validation errors on the form, providing specific feedback to users about submission issues.
        /// </summary>
        /// <param name="key">The field name key for the error message.</param>
        /// <param name="message">The error message to display for the specified field.</param>
        public void DisplayErrors(string key, string message)
        {
            _Form?.DisplayErrors(key, message);
        }

        /// <summary>
        /// Displays a single error message on the form, providing user feedback for issues that apply to the entire form.
        /// </summary>
        /// <param name="message">The error message to display.</param>
        public void DisplayErrors(string message)
        {
            _Form?.DisplayErrors(message);
        }

        /// <summary>
        /// Displays an exception message on the form, providing error feedback based on an exception.
        /// </summary>
        /// <param name="ex">The exception to display as an error message.</param>
        public void DisplayErrors(System.Exception ex)
        {
            _Form?.DisplayErrors(ex);
        }

        /// <summary>
        /// Displays the validation errors from an IdentityResultModel instance on the form.
        /// </summary>
        /// <param name="result">The IdentityResultModel containing validation errors to display.</param>
        public void DisplayErrors(IdentityResultModel result)
        {
            if (!result.Succeeded)
            {
                foreach (var error in result.Errors)
                {
                    if (error.Code.Contains(nameof(Model.Email), StringComparison.InvariantCultureIgnoreCase))
                    {
                        error.Code = nameof(Model.Email);
                    }
                    else if (error.Code.Contains(nameof(Model.Token), StringComparison.InvariantCultureIgnoreCase))
                    {
                        error.Code = nameof(Model.Token);
                    }
                    else if (error.Code.Contains(nameof(Model.Password), StringComparison.InvariantCultureIgnoreCase))
                    {
                        error.Code = nameof(Model.Password);
                    }
                }
            }
            _Form?.DisplayErrors(result);
        }
    }
}
