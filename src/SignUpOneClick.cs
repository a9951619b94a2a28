/*
 * Renders a one-click sign-up form inside a Form<SignUpOneClickModel>: two lines of information, a
 * terms checkbox, optional caller content and a hidden field bound to Model.RecaptchaToken. A
 * default footer holds a submit button and a sign-in link. When the Form raises OnValidSubmit,
 * OnSubmitAsync refuses to continue unless Terms is ticked, then sets _IsLoading while awaiting
 * the parent's OnSignUp. The parent reports failures through the DisplayErrors overloads, which
 * forward to the Form captured during rendering.
 */
using System.Linq.Expressions;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Models.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components;

public class SignUpOneClick : ComponentBase
{
    /// <summary>
    /// True only while OnSignUp runs. It disables the checkbox and the submit button on each
    /// render.
    /// </summary>
    private bool _IsLoading;
    /// <summary>
    /// Set only by OnSubmitAsync, so the label stays highlighted until the next submit.
    /// </summary>
    private bool _TermsError;
    /// <summary>
    /// Null until the reference capture runs in the first render. Every DisplayErrors call before
    /// then does nothing.
    /// </summary>
    private Form<SignUpOneClickModel> _Form;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Form<SignUpOneClickModel>>(0);
        builder.AddComponentParameter(1, "Model", Model);
        builder.AddComponentParameter(2, "FormName", "SignUpOneClick");
        builder.AddComponentParameter(3, "ValidationSummaryEnabled", ValidationSummaryEnabled);
        // Bound with this component as receiver, so this component re-renders around the handler's
        // awaits.
        builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create(this, OnSubmitAsync));
        builder.AddComponentParameter(5, "Content", (RenderFragment<SignUpOneClickModel>)(context => content =>
        {
            content.OpenElement(6, "div");
            content.AddAttribute(7, "class", "info mb-3");
            content.OpenElement(8, "p");
            content.AddAttribute(9, "class", "fw-semibold");
            content.AddContent(10, Resources.SignUpOneClickResx.Info1);
            content.CloseElement();
            content.OpenElement(12, "p");
            content.AddContent(13, Resources.SignUpOneClickResx.Info2);
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(15, "div");
            content.AddAttribute(16, "class", "pt-3");
            content.OpenElement(17, "div");
            content.AddAttribute(18, "class", "form-check mb-3");
            content.OpenComponent<InputCheckbox>(19);
            content.AddComponentParameter(20, "id", "Terms");
            content.AddComponentParameter(21, "disabled", _IsLoading);
            content.AddComponentParameter(22, "class", "form-check-input");
            content.AddComponentParameter(23, "Value", Model.Terms);
            content.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.Terms = value));
            content.AddComponentParameter(25, "ValueExpression", (Expression<Func<bool>>)(() => Model.Terms));
            content.CloseComponent();
            content.OpenElement(27, "label");
            content.AddAttribute(28, "for", "Terms");
            content.AddAttribute(29, "class", "form-check-label " + (_TermsError ? "text-danger fw-semibold" : string.Empty));
            // TermsText's {0} placeholder receives TermsUrl, and the formatted text is inserted as
            // raw, unencoded markup. Literal braces must be doubled, or string.Format throws.
            content.AddContent(30, (MarkupString)string.Format(TermsText, TermsUrl));
            content.CloseElement();
            content.CloseElement();

            // Caller content goes inside the same padded block, right after the terms checkbox.
            if (ChildContent != null)
            {
                content.AddContent(31, ChildContent);
            }

            content.CloseElement();

            // This hidden input is bound to Model.RecaptchaToken, so whatever value the input
            // receives is copied into the model before submit.
            content.OpenComponent<InputText>(32);
            content.AddComponentParameter(33, "type", "hidden");
            content.AddComponentParameter(34, "Value", Model.RecaptchaToken);
            content.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.RecaptchaToken = value));
            content.AddComponentParameter(36, "ValueExpression", (Expression<Func<string>>)(() => Model.RecaptchaToken));
            content.CloseComponent();
        }));
        builder.AddComponentParameter(37, "Footer", (RenderFragment<SignUpOneClickModel>)(context => footer =>
        {
            // A supplied FooterContent replaces the entire default footer.
            if (FooterContent != null)
            {
                footer.AddContent(38, FooterContent);
                return;
            }

            footer.OpenElement(39, "div");
            footer.AddAttribute(40, "class", "text-center mb-4");
            footer.OpenComponent<Button>(41);
            footer.AddComponentParameter(42, "Type", "submit");
            footer.AddComponentParameter(43, "CssClass", "btn btn-primary event-signup");
            footer.AddComponentParameter(44, "Disabled", _IsLoading);
            footer.AddComponentParameter(45, "IsLoading", _IsLoading);
            footer.AddComponentParameter(46, "ChildContent", (RenderFragment)(button => button.AddContent(47, Resources.SignUpOneClickResx.SignUp)));
            footer.CloseComponent();
            footer.CloseElement();

            footer.OpenElement(49, "div");
            footer.AddAttribute(50, "class", "text-center");
            footer.OpenElement(51, "div");
            footer.OpenElement(52, "a");
            footer.AddAttribute(53, "href", SignInUrl);
            footer.AddContent(54, Resources.SignUpOneClickResx.SignIn);
            footer.CloseElement();
            footer.CloseElement();
            footer.CloseElement();
        }));
        // Stores the rendered Form for the DisplayErrors overloads.
        builder.AddComponentReferenceCapture(55, value => _Form = (Form<SignUpOneClickModel>)value);
        builder.CloseComponent();
    }

    [Parameter]
    public EventCallback OnSignUp { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment FooterContent { get; set; }

    private async Task OnSubmitAsync()
    {
        // OnSignUp is never invoked while Terms is false.
        _TermsError = !Model.Terms;
        if (_TermsError)
        {
            return;
        }

        _IsLoading = true;
        // Yields so the render with _IsLoading true can happen before the parent's handler runs.
        await Task.Delay(1);

        try
        {
            await OnSignUp.InvokeAsync();
        }
        catch
        {
            // Any exception from OnSignUp is swallowed and shown as a generic error message.
            DisplayErrors(ValidationAttributeResx.UnknownErrorRetryLater);
        }
        finally
        {
            // Re-enables the form whether OnSignUp completed or threw.
            _IsLoading = false;
        }
    }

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
    /// The identity result is forwarded as is, with its error codes unchanged.
    /// </summary>
    public void DisplayErrors(IdentityResultModel result)
        => _Form?.DisplayErrors(result);

    [Parameter]
    public string SignInUrl { get; set; } = "/Identity/SignIn";

    [Parameter]
    public bool ValidationSummaryEnabled { get; set; } = true;

    [Parameter]
    public string TermsUrl { get; set; } = "/Terms";

    /// <summary>
    /// The default format text comes from the resources.
    /// </summary>
    [Parameter]
    public string TermsText { get; set; } = Resources.SignUpOneClickResx.Terms;

    [Parameter]
    public SignUpOneClickModel Model { get; set; } = new();
}
