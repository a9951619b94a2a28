using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using ELDELIA.Blazor.Components.Resources;
using ELDELIA.Blazor.Components.Models;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using static ELDELIA.Blazor.Components.Models.Resources.ValidationAttributeResx;

namespace ELDELIA.Blazor.Components
{
    /// <summary>
    /// Represents the ForgotPassword Blazor component, which provides a UI for requesting 
    /// password reset functionality within an application.
    /// </summary>
    /// <remarks>
    /// The ForgotPassword component allows users to submit their email address to receive 
    /// a password reset link or token. It includes validation, navigation to sign-in, and 
    /// customizable features like error handling and confirmation states.
    /// </remarks>
    public class ForgotPassword : ComponentBase
    {
        /// <summary>
        /// Indicates whether the component is in a loading state, preventing multiple submissions.
        /// </summary>
        private bool _IsLoading = false;


        /// <summary>
        /// Reference to the form instance used within this component for processing and validation.
        /// </summary>
        private Form<ForgotPasswordModel> _Form = default!;

        /// <summary>
        /// Gets or sets the event callback invoked when the user submits a password reset request.
        /// </summary>
        [Parameter] public EventCallback OnForgotPassowrd { get; set; }

        /// <summary>
        /// Gets or sets the model representing the email used for password reset.
        /// </summary>
        [Parameter] public ForgotPasswordModel Model { get; set; } = new ForgotPasswordModel();

        /// <summary>
        /// Gets or sets the URL for the sign-in page, displayed as an option in the component.
        /// </summary>
        [Parameter] public string SignInUrl { get; set; } = "/Identity/Signin";

        /// <summary>
        /// Gets or sets a value indicating whether to display validation errors above the form.
        /// </summary>
        [Parameter] public bool ValidationSummaryEnabled { get; set; } = true;

        /// <summary>
        /// Indicates whether the password reset request has been successfully submitted.
        /// </summary>
        [Parameter] public bool IsSend { get; set; }

        /// <summary>
        /// Custom child content to display within the form component, such as additional fields or desciptions.
        /// </summary>
        [Parameter] public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Custom footer content for the form component, typically containing buttons or additional links.
        /// </summary>
        [Parameter] public RenderFragment? FooterContent { get; set; }

        /// <summary>
        /// Renders either the confirmation message or the email form with its footer.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IsSend)
            {
                builder.OpenElement(0, "p");
                builder.AddAttribute(1, "class", "mt-3 text-success");
                builder.AddContent(2, ForgotPasswordResx.Confirmed);
                builder.CloseElement();
                return;
            }

            builder.OpenComponent<Form<ForgotPasswordModel>>(3);
            builder.AddComponentParameter(4, "Model", Model);
            builder.AddComponentParameter(5, "FormName", "ForgotPassword");
            builder.AddComponentParameter(6, "ValidationSummaryEnabled", ValidationSummaryEnabled);
            builder.AddComponentParameter(7, "OnValidSubmit", EventCallback.Factory.Create(this, OnSubmitAsync));
            builder.AddAttribute(8, "Content", (RenderFragment<ForgotPasswordModel>)(context => content =>
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "class", "form-floating mb-3");

                content.OpenComponent<InputText>(11);
                content.AddComponentParameter(12, "id", "Email");
                content.AddComponentParameter(13, "placeholder", "Email");
                content.AddComponentParameter(14, "disabled", _IsLoading);
                content.AddComponentParameter(15, "class", "form-control");
                content.AddComponentParameter(16, "Value", Model.Email);
                content.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Email = value));
                content.AddComponentParameter(18, "ValueExpression", (Expression<Func<string>>)(() => Model.Email));
                content.CloseComponent();

                content.AddMarkupContent(19, "\r\n                ");
                content.OpenComponent<Label>(20);
                content.AddComponentParameter(21, "For", (Expression<Func<object>>)(() => Model.Email));
                content.CloseComponent();

                content.AddMarkupContent(22, "\r\n                ");
                content.OpenComponent<ValidationMessage<string>>(23);
                content.AddComponentParameter(24, "For", (Expression<Func<string>>)(() => Model.Email));
                content.CloseComponent();

                content.CloseElement();

                if (ChildContent != null)
                {
                    content.AddContent(25, ChildContent);
                }
            }));
            builder.AddAttribute(26, "Footer", (RenderFragment<ForgotPasswordModel>)(context => footer =>
            {
                if (FooterContent != null)
                {
                    footer.AddContent(27, FooterContent);
                    return;
                }

                footer.OpenElement(28, "div");
                footer.AddAttribute(29, "class", "text-center mb-4");
                footer.OpenComponent<Button>(30);
                footer.AddComponentParameter(31, "Type", "submit");
                footer.AddComponentParameter(32, "CssClass", "btn btn-primary event-forgot-password");
                footer.AddComponentParameter(33, "Disabled", _IsLoading);
                footer.AddComponentParameter(34, "IsLoading", _IsLoading);
                footer.AddAttribute(35, "ChildContent", (RenderFragment)(buttonContent => buttonContent.AddContent(36, ForgotPasswordResx.Reset)));
                footer.CloseComponent();
                footer.CloseElement();

                footer.AddMarkupContent(37, "\r\n                ");
                footer.OpenElement(38, "div");
                footer.AddAttribute(39, "class", "text-center");
                footer.OpenElement(40, "div");
                footer.OpenElement(41, "a");
                footer.AddAttribute(42, "href", SignInUrl);
                footer.AddContent(43, ForgotPasswordResx.SignIn);
                footer.CloseElement();
                footer.CloseElement();
                footer.CloseElement();
            }));
            builder.AddComponentReferenceCapture(44, value => _Form = (Form<ForgotPasswordModel>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Asynchronously handles the form submission, invoking the password reset callback and managing the loading state.
        /// </summary>
        /// <returns>An asynchronous task that completes when the password reset request is processed.</returns>
        /// <remarks>
        /// This method sets the loading state, simulates a delay for UI responsiveness, and invokes the OnForgotPassowrd callback.
        /// Error handling is included to display user-friendly error messages if submission fails.
        /// </remarks>
        private async Task OnSubmitAsync()
        {
            _IsLoading = true;
            await Task.Delay(1);
            try
            {
                await OnForgotPassowrd.InvokeAsync();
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
                }
            }
            _Form?.DisplayErrors(result);
        }
    }
}
