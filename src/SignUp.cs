/*
 * Renders a sign-up form inside a Form<SignUpModel>: an optional username field, email, password
 * and a terms checkbox, with a default footer holding a submit button and a sign-in link. Each
 * input writes straight back into Model through its ValueChanged callback. When the Form raises
 * OnValidSubmit, OnSubmitAsync checks the terms box, sets _IsLoading to disable the inputs and the
 * button, and awaits the parent's OnSignUp callback. The parent reports server-side failures
 * through the DisplayErrors overloads, which forward to the Form reference captured during
 * rendering.
 */
using System.Linq.Expressions;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Models.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components;

public class SignUp : ComponentBase
{
    /// <summary>
    /// Set only while OnSignUp runs. Every input's disabled attribute and the button's Disabled and
    /// IsLoading read it on each render.
    /// </summary>
    private bool _IsLoading;
    /// <summary>
    /// Recomputed only on a submit, so after a failed check the label stays highlighted until the
    /// next submit, even once the box is ticked.
    /// </summary>
    private bool _TermsError;
    /// <summary>
    /// Assigned by the reference capture during the first render. Until then it is null, and every
    /// DisplayErrors overload does nothing.
    /// </summary>
    private Form<SignUpModel> _Form;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Form<SignUpModel>>(0);
        // The Form gets the same Model instance that the field callbacks below mutate, so it sees
        // every edit.
        builder.AddComponentParameter(1, "Model", Model);
        builder.AddComponentParameter(2, "FormName", "SignUp");
        builder.AddComponentParameter(3, "ValidationSummaryEnabled", ValidationSummaryEnabled);
        // The callback is bound with this component as receiver, so this component re-renders
        // around OnSubmitAsync's awaits and the loading and terms-error state reach the markup.
        builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create(this, OnSubmitAsync));
        builder.AddComponentParameter(5, "Content", (RenderFragment<SignUpModel>)(context => content =>
        {
            // When hidden, the username block is not emitted at all, and nothing in this component
            // fills Model.Username.
            if (UsernameVisible)
            {
                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "form-floating mb-3");
                content.OpenComponent<InputText>(8);
                content.AddComponentParameter(9, "id", "Username");
                content.AddComponentParameter(10, "placeholder", "Nom d'utilisateur");
                content.AddComponentParameter(11, "disabled", _IsLoading);
                content.AddComponentParameter(12, "class", "form-control");
                content.AddComponentParameter(13, "autocomplete", "username");
                // Value, ValueChanged and ValueExpression together form the two-way binding
                // InputText requires. The expression also lets the Label and ValidationMessage
                // below resolve the same property.
                content.AddComponentParameter(14, "Value", Model.Username);
                content.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Username = value));
                content.AddComponentParameter(16, "ValueExpression", (Expression<Func<string>>)(() => Model.Username));
                content.CloseComponent();
                content.OpenComponent<Label>(18);
                content.AddComponentParameter(19, "For", (Expression<Func<object>>)(() => Model.Username));
                content.CloseComponent();
                content.OpenComponent<ValidationMessage<string>>(21);
                content.AddComponentParameter(22, "For", (Expression<Func<string>>)(() => Model.Username));
                content.CloseComponent();
                content.CloseElement();
            }

            content.OpenElement(23, "div");
            content.AddAttribute(24, "class", "form-floating mb-3");
            content.OpenComponent<InputText>(25);
            content.AddComponentParameter(26, "id", "Email");
            content.AddComponentParameter(27, "placeholder", "Email");
            content.AddComponentParameter(28, "disabled", _IsLoading);
            content.AddComponentParameter(29, "class", "form-control");
            content.AddComponentParameter(30, "autocomplete", "username");
            content.AddComponentParameter(31, "Value", Model.Email);
            content.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Email = value));
            content.AddComponentParameter(33, "ValueExpression", (Expression<Func<string>>)(() => Model.Email));
            content.CloseComponent();
            content.OpenComponent<Label>(35);
            content.AddComponentParameter(36, "For", (Expression<Func<object>>)(() => Model.Email));
            content.CloseComponent();
            content.OpenComponent<ValidationMessage<string>>(38);
            content.AddComponentParameter(39, "For", (Expression<Func<string>>)(() => Model.Email));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(41, "div");
            content.AddAttribute(42, "class", "form-floating mb-3");
            content.OpenComponent<InputText>(43);
            content.AddComponentParameter(44, "type", "password");
            content.AddComponentParameter(45, "id", "Password");
            content.AddComponentParameter(46, "placeholder", "Mot de passe");
            content.AddComponentParameter(47, "disabled", _IsLoading);
            content.AddComponentParameter(48, "class", "form-control");
            // new-password tells browsers to offer a generated password instead of filling a saved
            // one.
            content.AddComponentParameter(49, "autocomplete", "new-password");
            content.AddComponentParameter(50, "Value", Model.Password);
            content.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Password = value));
            content.AddComponentParameter(52, "ValueExpression", (Expression<Func<string>>)(() => Model.Password));
            content.CloseComponent();
            content.OpenComponent<Label>(54);
            content.AddComponentParameter(55, "For", (Expression<Func<object>>)(() => Model.Password));
            content.CloseComponent();
            content.OpenComponent<ValidationMessage<string>>(57);
            content.AddComponentParameter(58, "For", (Expression<Func<string>>)(() => Model.Password));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(60, "div");
            content.AddAttribute(61, "class", "form-check mb-3");
            content.OpenComponent<InputCheckbox>(62);
            content.AddComponentParameter(63, "id", "Terms");
            content.AddComponentParameter(64, "disabled", _IsLoading);
            content.AddComponentParameter(65, "class", "form-check-input");
            content.AddComponentParameter(66, "Value", Model.Terms);
            content.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.Terms = value));
            content.AddComponentParameter(68, "ValueExpression", (Expression<Func<bool>>)(() => Model.Terms));
            content.CloseComponent();
            content.OpenElement(70, "label");
            content.AddAttribute(71, "for", "Terms");
            // Appends the highlight classes only when the last submit was rejected for an unticked
            // box.
            content.AddAttribute(72, "class", "form-check-label " + (_TermsError ? "text-danger fw-semibold" : string.Empty));
            // TermsText is a composite format string whose {0} receives TermsUrl, for example
            // "Accept the <a href='{0}'>terms</a>" with "/Terms". The result is inserted as raw
            // markup, so its HTML is not encoded. Literal braces in TermsText must be doubled, or
            // string.Format throws.
            content.AddContent(73, (MarkupString)string.Format(TermsText, TermsUrl));
            content.CloseElement();
            content.OpenComponent<ValidationMessage<bool>>(75);
            content.AddComponentParameter(76, "For", (Expression<Func<bool>>)(() => Model.Terms));
            content.CloseComponent();
            content.CloseElement();

            // Extra caller content goes after the terms block, still inside the Form's content.
            if (ChildContent != null)
            {
                content.AddContent(77, ChildContent);
            }
        }));
        builder.AddComponentParameter(78, "Footer", (RenderFragment<SignUpModel>)(context => footer =>
        {
            // A supplied FooterContent replaces the whole default footer, the submit button and
            // sign-in link included.
            if (FooterContent != null)
            {
                footer.AddContent(79, FooterContent);
                return;
            }

            footer.OpenElement(80, "div");
            footer.AddAttribute(81, "class", "text-center mb-4");
            footer.OpenComponent<Button>(82);
            footer.AddComponentParameter(83, "Type", "submit");
            footer.AddComponentParameter(84, "CssClass", "btn btn-primary event-signup");
            footer.AddComponentParameter(85, "Disabled", _IsLoading);
            footer.AddComponentParameter(86, "IsLoading", _IsLoading);
            footer.AddComponentParameter(87, "ChildContent", (RenderFragment)(button => button.AddContent(88, Resources.SignUpResx.SignUp)));
            footer.CloseComponent();
            footer.CloseElement();

            footer.OpenElement(90, "div");
            footer.AddAttribute(91, "class", "text-center");
            footer.OpenElement(92, "div");
            footer.OpenElement(93, "a");
            footer.AddAttribute(94, "href", SignInUrl);
            footer.AddContent(95, Resources.SignUpResx.SignIn);
            footer.CloseElement();
            footer.CloseElement();
            footer.CloseElement();
        }));
        // Captures the rendered Form so the DisplayErrors overloads can reach it.
        builder.AddComponentReferenceCapture(96, value => _Form = (Form<SignUpModel>)value);
        builder.CloseComponent();
    }

    [Parameter]
    public EventCallback OnSignUp { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment FooterContent { get; set; }

    /// <summary>
    /// Runs only after the Form reports a valid submit. The terms check comes first, so OnSignUp is
    /// never invoked with Terms false.
    /// </summary>
    private async Task OnSubmitAsync()
    {
        _TermsError = !Model.Terms;
        if (_TermsError)
        {
            return;
        }

        _IsLoading = true;
        // Yields so the pending render with _IsLoading true can happen before the parent's handler
        // starts, disabling inputs and showing the button's loading state.
        await Task.Delay(1);

        try
        {
            await OnSignUp.InvokeAsync();
        }
        catch
        {
            // Any exception from the parent's handler is swallowed here and replaced by a generic
            // message, so the exception itself never reaches the caller.
            DisplayErrors(ValidationAttributeResx.UnknownErrorRetryLater);
        }
        finally
        {
            // Runs on success, failure and exception alike, so the form is always re-enabled once
            // OnSignUp finishes.
            _IsLoading = false;
        }
    }

    /// <summary>
    /// Each overload forwards to the captured Form and does nothing before the first render.
    /// </summary>
    public void DisplayErrors(Dictionary<string, List<string>> errors)
        => _Form?.DisplayErrors(errors);

    public void DisplayErrors(Dictionary<string, string> errors)
        => _Form?.DisplayErrors(errors);

    public void DisplayErrors(string key, string message)
        => _Form?.DisplayErrors(key, message);

    public void DisplayErrors(string message)
        => _Form?.DisplayErrors(message);

    public void DisplayErrors(Exception ex)
        => _Form?.DisplayErrors(ex);

    /// <summary>
    /// Before forwarding, rewrites each error code that mentions a field so it becomes that field's
    /// name, for example "DuplicateEmail" to "Email" or "PasswordTooShort" to "Password". The error
    /// objects in the passed result are changed in place.
    /// </summary>
    public void DisplayErrors(IdentityResultModel result)
    {
        if (!result.Succeeded)
        {
            foreach (IdentityResultErrorModel e in result.Errors)
            {
                // The checks run in order, so a code containing both "Email" and "Username"
                // becomes "Email". Codes matching none of them stay unchanged.
                if (e.Code.Contains("Email", StringComparison.InvariantCultureIgnoreCase))
                {
                    e.Code = "Email";
                }
                else if (e.Code.Contains("Username", StringComparison.InvariantCultureIgnoreCase))
                {
                    e.Code = "Username";
                }
                else if (e.Code.Contains("Password", StringComparison.InvariantCultureIgnoreCase))
                {
                    e.Code = "Password";
                }
            }
        }

        // Forwarded even when Succeeded is true, in which case no codes were rewritten.
        _Form?.DisplayErrors(result);
    }

    [Parameter]
    public string SignInUrl { get; set; } = "/Identity/Signin";

    /// <summary>
    /// When false, the username field is left out of the form.
    /// </summary>
    [Parameter]
    public bool UsernameVisible { get; set; } = true;

    [Parameter]
    public bool ValidationSummaryEnabled { get; set; } = true;

    [Parameter]
    public string TermsUrl { get; set; } = "/Terms";

    /// <summary>
    /// The default format text comes from the resources and receives TermsUrl as its {0} argument.
    /// </summary>
    [Parameter]
    public string TermsText { get; set; } = Resources.SignUpResx.Terms;

    /// <summary>
    /// Defaults to a fresh model, so the bindings never dereference null unless a caller passes
    /// null.
    /// </summary>
    [Parameter]
    public SignUpModel Model { get; set; } = new();
}
