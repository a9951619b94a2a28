/*
 * Renders a password-change dialog by wrapping the generic confirm modal around a privately held
 * ChangePasswordModel; the current-password field appears only when CurrentPasswordVisible is set.
 * Every Show event swaps in a fresh model, so entries from an earlier opening never carry over.
 * The confirm action sets a loading flag, re-renders so the inputs are disabled, and passes the
 * model to the parent's Change callback. The captured child modal reference serves show, hide,
 * toggle and error display, and those calls do nothing until the first render has captured it.
 */
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace ELDELIA.Blazor.Components;

public class ChangePasswordModal : ComponentBase
{
    /// <summary>
    /// Set by the reference capture in BuildRenderTree; null before the first render.
    /// </summary>
    private ModalFormConfirm<ChangePasswordModel> _ModalFormConfirm;
    /// <summary>
    /// Replaced on every opening by OnShow. Each render passes the current instance as the modal's
    /// Model, and the binding lambdas read the field when they run, not when they were created.
    /// </summary>
    ChangePasswordModel? _Model = new ChangePasswordModel();

    /// <summary>
    /// Sequence numbers are literals that the renderer diffs by. The conditional current-password
    /// block keeps its own numbers, so showing or hiding it does not shift the fields that are
    /// always rendered.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalFormConfirm<ChangePasswordModel>>(0);
        builder.AddComponentParameter(1, "Model", _Model);
        builder.AddComponentParameter(2, "Title", ChangePasswordModalResx.Title);
        builder.AddComponentParameter(3, "YesText", ChangePasswordModalResx.Update);
        builder.AddComponentParameter(4, "YesCssClass", "event-change-password");
        builder.AddComponentParameter(5, "NoText", ChangePasswordModalResx.Cancel);
        builder.AddComponentParameter(6, "YesClick", EventCallback.Factory.Create(this, OnYesClickAsync));
        builder.AddComponentParameter(7, "Size", ModalSize.Default);
        builder.AddComponentParameter(8, "ValidationSummaryEnabled", ValidationSummaryEnabled);
        builder.AddComponentParameter(9, "Show", EventCallback.Factory.Create(this, OnShow));
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(body =>
        {
            // When this block is hidden, OnShow fills CurrentPassword with a placeholder so the
            // model does not hold an empty value for a field the user cannot reach.
            if (CurrentPasswordVisible)
            {
                body.OpenElement(11, "div");
                body.AddAttribute(12, "class", "form-floating mb-2");

                body.OpenComponent<InputText>(13);
                body.AddComponentParameter(14, "type", "password");
                body.AddComponentParameter(15, "id", "CurrentPassword");
                body.AddComponentParameter(16, "placeholder", "Mot de passe");
                body.AddComponentParameter(17, "disabled", _IsLoading);
                body.AddComponentParameter(18, "class", "form-control");
                // Per the HTML autocomplete standard, current-password lets browsers offer a
                // stored password, while new-password on the next two fields lets them suggest or
                // save a new one.
                body.AddComponentParameter(19, "autocomplete", "current-password");
                body.AddComponentParameter(20, "Value", _Model.CurrentPassword);
                body.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _Model.CurrentPassword = value));
                // ValueExpression names the edited field for the edit context. The Label and
                // ValidationMessage below use the same expression so they attach to that field.
                body.AddComponentParameter(22, "ValueExpression", (Expression<Func<string>>)(() => _Model.CurrentPassword));
                body.CloseComponent();

                body.OpenComponent<Label>(24);
                body.AddComponentParameter(25, "For", (Expression<Func<object>>)(() => _Model.CurrentPassword));
                body.CloseComponent();

                body.OpenComponent<ValidationMessage<string>>(27);
                body.AddComponentParameter(28, "For", (Expression<Func<string>>)(() => _Model.CurrentPassword));
                body.CloseComponent();

                body.CloseElement();
            }

            body.OpenElement(29, "div");
            body.AddAttribute(30, "class", "form-floating mb-2");

            body.OpenComponent<InputText>(31);
            body.AddComponentParameter(32, "type", "password");
            body.AddComponentParameter(33, "id", "Password");
            body.AddComponentParameter(34, "placeholder", "Mot de passe");
            body.AddComponentParameter(35, "disabled", _IsLoading);
            body.AddComponentParameter(36, "class", "form-control");
            body.AddComponentParameter(37, "autocomplete", "new-password");
            body.AddComponentParameter(38, "Value", _Model.Password);
            body.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _Model.Password = value));
            body.AddComponentParameter(40, "ValueExpression", (Expression<Func<string>>)(() => _Model.Password));
            body.CloseComponent();

            body.OpenComponent<Label>(42);
            body.AddComponentParameter(43, "For", (Expression<Func<object>>)(() => _Model.Password));
            body.CloseComponent();

            body.OpenComponent<ValidationMessage<string>>(45);
            body.AddComponentParameter(46, "For", (Expression<Func<string>>)(() => _Model.Password));
            body.CloseComponent();

            body.CloseElement();

            body.OpenElement(48, "div");
            body.AddAttribute(49, "class", "form-floating");

            body.OpenComponent<InputText>(50);
            body.AddComponentParameter(51, "type", "password");
            body.AddComponentParameter(52, "id", "PasswordConfirm");
            body.AddComponentParameter(53, "placeholder", "Confirmation mot de passe");
            body.AddComponentParameter(54, "disabled", _IsLoading);
            body.AddComponentParameter(55, "class", "form-control");
            body.AddComponentParameter(56, "autocomplete", "new-password");
            body.AddComponentParameter(57, "Value", _Model.PasswordConfirm);
            body.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _Model.PasswordConfirm = value));
            body.AddComponentParameter(59, "ValueExpression", (Expression<Func<string>>)(() => _Model.PasswordConfirm));
            body.CloseComponent();

            body.OpenComponent<Label>(61);
            body.AddComponentParameter(62, "For", (Expression<Func<object>>)(() => _Model.PasswordConfirm));
            body.CloseComponent();

            body.OpenComponent<ValidationMessage<string>>(64);
            body.AddComponentParameter(65, "For", (Expression<Func<string>>)(() => _Model.PasswordConfirm));
            body.CloseComponent();

            body.CloseElement();
        }));
        builder.AddComponentReferenceCapture(66, value => _ModalFormConfirm = (ModalFormConfirm<ChangePasswordModel>)value);
        builder.CloseComponent();
    }

    [Parameter]
    public EventCallback<ChangePasswordModel> Change { get; set; }

    private bool _IsLoading = false;

    [Parameter]
    public bool ValidationSummaryEnabled { get; set; } = true;

    [Parameter] public bool CurrentPasswordVisible { get; set; } = true;

    /// <summary>
    /// Hands _Model to Change without a validity check of its own. StateHasChanged before the await
    /// renders the disabled inputs while the parent works. The finally block clears the flag
    /// whether the callback succeeds or throws, and the EventCallback wrapper bound to this
    /// component then re-renders it.
    /// </summary>
    private async Task OnYesClickAsync()
    {
        try
        {
            _IsLoading = true;

            StateHasChanged();

            await Change.InvokeAsync(_Model);
        }
        catch
        {
            throw;
        }
        finally
        {
            _IsLoading = false;
        }

    }

    /// <summary>
    /// A new instance discards anything typed during a previous opening.
    /// </summary>
    private void OnShow()
    {
        _Model = new ChangePasswordModel();

        if (!CurrentPasswordVisible)
        {
            _Model.CurrentPassword = "-";
        }
    }

    /// <summary>
    /// Show, hide and toggle delegate to the child modal and do nothing before it is captured.
    /// </summary>
    public async Task ShowAsync()
    {
        if (_ModalFormConfirm != null) await _ModalFormConfirm.ShowAsync();
    }

    public async Task HideAsync()
    {
        if (_ModalFormConfirm != null) await _ModalFormConfirm.HideAsync();
    }

    public async Task ToggleAsync()
    {
        if (_ModalFormConfirm != null) await _ModalFormConfirm.ToggleAsync();
    }

    /// <summary>
    /// The DisplayErrors overloads forward to the child modal and do nothing while the reference is
    /// null.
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
    /// Maps identity error codes onto the bound field names, mutating the caller's error objects.
    /// The equality test for "PasswordMismatch" must come first, because that code also contains
    /// "Password" and would otherwise land on the new-password field. So "PasswordMismatch" becomes
    /// "CurrentPassword" and "PasswordTooShort" becomes "Password". Other codes pass through
    /// unchanged, and a successful result is forwarded untouched.
    /// </summary>
    public void DisplayErrors(IdentityResultModel result)
    {
        if (!result.Succeeded)
        {
            foreach (var err in result.Errors)
            {
                if (err.Code.Equals("PasswordMismatch", StringComparison.InvariantCultureIgnoreCase)) err.Code = "CurrentPassword";
                else if (err.Code.Contains("Password", StringComparison.InvariantCultureIgnoreCase)) err.Code = "Password";

            }

        }
        _ModalFormConfirm?.DisplayErrors(result);
    }
}
