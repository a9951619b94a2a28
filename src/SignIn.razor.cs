/*
 * Renders a sign-in form through the Form component, with username, password and remember-me
 * inputs bound to Model, a submit button and links to the forgot-password and sign-up pages. A
 * valid submit runs OnSubmitAsync, which sets a loading flag that disables the inputs and button,
 * then awaits the parent's OnSignIn callback; the parent reads the entered credentials from Model
 * because the callback carries no arguments. The parent reports outcomes back through the public
 * DisplayErrors overloads, which forward a message to the captured Form instance, and can call
 * RedirectAfterSignIn, which passes a default URL on to IdentityService.
 */
using System.Linq.Expressions;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components;

public class SignIn : ComponentBase
{
    #region Parameters

    [Parameter]
    public EventCallback OnSignIn { get; set; }

    /// <summary>
    /// Written as-is into the href of the footer links beneath the submit button.
    /// </summary>
    [Parameter]
    public string ForgotUrl { get; set; } = "/Identity/Forgot";

    [Parameter]
    public string SignUpUrl { get; set; } = "/Identity/Signup";

    [Parameter]
    public bool ValidationSummaryEnabled { get; set; } = true;

    /// <summary>
    /// The inputs write Username, Password and RememberMe into this instance through their
    /// ValueChanged callbacks; a parent that supplies its own model sees the values when OnSignIn
    /// runs.
    /// </summary>
    [Parameter]
    public SignInModel Model { get; set; } = new();

    #endregion

    #region Services

    [Inject]
    IdentityService IdentityService { get; set; }

    [Inject]
    NavigationManager NavigationManager { get; set; }
    #endregion

    /// <summary>
    /// Captured after the first render; DisplayErrors uses it with a null check, so messages sent
    /// before then are dropped.
    /// </summary>
    private Form<SignInModel> _Form;

    /// <summary>
    /// True from the start of a submit until OnSignIn finishes or fails; it disables the three
    /// inputs and the submit button and turns on the button's loading state.
    /// </summary>
    private bool _IsLoading;

    /// <summary>
    /// Sequence numbers are fixed per position in the code so Blazor can match frames between
    /// renders; keep them unique when adding or moving calls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Form<SignInModel>>(0);
        builder.AddComponentParameter(1, "Model", Model);
        builder.AddComponentParameter(2, "FormName", "SignIn");
        builder.AddComponentParameter(3, "ValidationSummaryEnabled", ValidationSummaryEnabled);
        builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create(this, OnSubmitAsync));
        // Content and Footer are templates that receive the form's model as context, but these
        // lambdas read this component's Model and _IsLoading directly, so they reflect this
        // component's state at each render.
        builder.AddAttribute(5, "Content", (RenderFragment<SignInModel>)(context => content =>
        {
            content.OpenElement(6, "div");
            content.AddAttribute(7, "class", "form-floating mb-3");
            content.OpenComponent<InputText>(8);
            content.AddComponentParameter(9, "id", "Username");
            content.AddComponentParameter(10, "placeholder", "Nom d'utilisateur");
            content.AddComponentParameter(11, "disabled", _IsLoading);
            content.AddComponentParameter(12, "class", "form-control");
            content.AddComponentParameter(13, "autocomplete", "username");
            content.AddComponentParameter(14, "Value", Model.Username);
            content.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.Username = value; }));
            // InputText requires a ValueExpression to identify the field in the edit context;
            // Label and ValidationMessage point at the same property through their own For
            // expressions.
            content.AddComponentParameter(16, "ValueExpression", (Expression<Func<string>>)(() => Model.Username));
            content.CloseComponent();
            content.AddMarkupContent(17, "\r\n            ");
            content.OpenComponent<Label>(18);
            content.AddComponentParameter(19, "For", (Expression<Func<object>>)(() => Model.Username));
            content.CloseComponent();
            content.AddMarkupContent(20, "\r\n            ");
            content.OpenComponent<ValidationMessage<string>>(21);
            content.AddComponentParameter(22, "For", (Expression<Func<string>>)(() => Model.Username));
            content.CloseComponent();
            content.CloseElement();
            content.AddMarkupContent(23, "\r\n        ");
            content.OpenElement(24, "div");
            content.AddAttribute(25, "class", "form-floating mb-3");
            content.OpenComponent<InputText>(26);
            content.AddComponentParameter(27, "id", "Password");
            content.AddComponentParameter(28, "placeholder", "Mot de passe");
            content.AddComponentParameter(29, "disabled", _IsLoading);
            content.AddComponentParameter(30, "class", "form-control");
            content.AddComponentParameter(31, "type", "password");
            content.AddComponentParameter(32, "autocomplete", "current-password");
            content.AddComponentParameter(33, "Value", Model.Password);
            content.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.Password = value; }));
            content.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => Model.Password));
            content.CloseComponent();
            content.AddMarkupContent(36, "\r\n            ");
            content.OpenComponent<Label>(37);
            content.AddComponentParameter(38, "For", (Expression<Func<object>>)(() => Model.Password));
            content.CloseComponent();
            content.AddMarkupContent(39, "\r\n            ");
            content.OpenComponent<ValidationMessage<string>>(40);
            content.AddComponentParameter(41, "For", (Expression<Func<string>>)(() => Model.Password));
            content.CloseComponent();
            content.CloseElement();
            content.AddMarkupContent(42, "\r\n        ");
            content.OpenElement(43, "div");
            content.AddAttribute(44, "class", "form-check");
            content.OpenComponent<InputCheckbox>(45);
            content.AddComponentParameter(46, "id", "RememberMe");
            content.AddComponentParameter(47, "disabled", _IsLoading);
            content.AddComponentParameter(48, "class", "form-check-input");
            content.AddComponentParameter(49, "Value", Model.RememberMe);
            content.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { Model.RememberMe = value; }));
            content.AddComponentParameter(51, "ValueExpression", (Expression<Func<bool>>)(() => Model.RememberMe));
            content.CloseComponent();
            content.AddMarkupContent(52, "\r\n            ");
            content.OpenComponent<Label>(53);
            content.AddComponentParameter(54, "For", (Expression<Func<object>>)(() => Model.RememberMe));
            content.AddComponentParameter(55, "class", "form-check-label");
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.AddAttribute(56, "Footer", (RenderFragment<SignInModel>)(context => footer =>
        {
            footer.OpenElement(57, "div");
            footer.AddAttribute(58, "class", "form-group text-center my-4");
            footer.OpenComponent<Button>(59);
            footer.AddComponentParameter(60, "Type", "submit");
            footer.AddComponentParameter(61, "CssClass", "btn btn-primary event-signin");
            footer.AddComponentParameter(62, "Disabled", _IsLoading);
            footer.AddComponentParameter(63, "IsLoading", _IsLoading);
            footer.AddAttribute(64, "ChildContent", (RenderFragment)(buttonContent =>
            {
                buttonContent.AddContent(65, Resources.SignInResx.SignIn);
            }));
            footer.CloseComponent();
            footer.CloseElement();
            footer.AddMarkupContent(66, "\r\n        ");
            footer.OpenElement(67, "div");
            footer.AddAttribute(68, "class", "text-center");
            footer.OpenElement(69, "div");
            footer.AddAttribute(70, "class", "py-2");
            footer.OpenElement(71, "a");
            footer.AddAttribute(72, "class", "py-2");
            footer.AddAttribute(73, "href", (MarkupString)ForgotUrl);
            footer.AddContent(74, Resources.SignInResx.ForgotPassword);
            footer.CloseElement();
            footer.CloseElement();
            footer.AddMarkupContent(75, "\r\n            ");
            footer.OpenElement(76, "div");
            footer.AddAttribute(77, "class", "py-2");
            footer.OpenElement(78, "a");
            footer.AddAttribute(79, "class", "py-2");
            footer.AddAttribute(80, "href", (MarkupString)SignUpUrl);
            footer.AddContent(81, Resources.SignInResx.SignUp);
            footer.CloseElement();
            footer.CloseElement();
            footer.CloseElement();
        }));
        builder.AddComponentReferenceCapture(82, reference => _Form = (Form<SignInModel>)reference);
        builder.CloseComponent();
    }

    private async Task OnSubmitAsync()
    {
        _IsLoading = true;

        // Awaiting a one-millisecond delay guarantees the handler yields before OnSignIn starts,
        // so the render Blazor performs after the handler's synchronous part already shows the
        // disabled inputs and loading button.
        await Task.Delay(1);

        try
        {
            await OnSignIn.InvokeAsync();
        }
        catch
        {
            // Any exception from OnSignIn is absorbed and shown as a generic retry-later message
            // on the form rather than propagated.
            DisplayErrors(Models.Resources.ValidationAttributeResx.UnknownErrorRetryLater);
        }
        finally
        {
            // Runs on success and failure; Blazor re-renders this component when the event
            // completes, so the inputs come back enabled.
            _IsLoading = false;
        }
    }

    public void DisplayErrors(string message)
    {
        _Form?.DisplayErrors(message);
    }

    /// <summary>
    /// Maps a failed result to one message, checked in a fixed order: lockout first, then
    /// not-allowed, then the generic email-or-password message. For example, a result with
    /// IsLockedOut and IsNotAllowed both true shows only the lockout message. A succeeded result
    /// shows nothing, and result must not be null.
    /// </summary>
    public void DisplayErrors(SignInResultModel result)
    {
        if (!result.Succeeded)
        {
            if (result.IsLockedOut)
            {
                DisplayErrors(Resources.SignInResx.AccountLockedOutError);
                return;
            }
            if (result.IsNotAllowed)
            {
                DisplayErrors(Resources.SignInResx.NotAllowedError);
                return;
            }

            DisplayErrors(Resources.SignInResx.EmailOrPasswordError);
        }
    }

    /// <summary>
    /// Delegates entirely to IdentityService, passing the fallback URL and a fixed true flag.
    /// </summary>
    public void RedirectAfterSignIn(string defaultUrl)
    {
        IdentityService.RedirectAfterSignIn(defaultUrl, true);
    }
}
