/*
 * Renders an email-change dialog by wrapping a generic confirm modal around an EmailModel and
 * building its body and footer by hand through the render tree builder. The child modal reference
 * captured during rendering is the shared hub: validation, show, hide, toggle and error display
 * all go through it, and they do nothing until the first render has captured it. A confirm click
 * validates, sets a loading flag, re-renders and then hands the model to the parent's Change
 * callback. DisplayEmailValidationText swaps the form for an informational notice with a single
 * close button, and every Show event resets it.
 */
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace ELDELIA.Blazor.Components;

public class ChangeEmailModal : ComponentBase
{
    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree; it stays null until the
    /// first render completes, which is why every public method checks it.
    /// </summary>
    private ModalFormConfirm<EmailModel> _ModalFormConfirm;
    /// <summary>
    /// True while the Change callback runs; each render reads it to disable the input and the
    /// footer buttons and to drive the primary button's busy state.
    /// </summary>
    private bool _IsLoading;

    /// <summary>
    /// Sequence numbers are fixed literals because the renderer diffs trees by them; each number
    /// must stay tied to its position in code, so added nodes need new numbers rather than
    /// renumbered ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalFormConfirm<EmailModel>>(0);
        builder.AddComponentParameter(1, "Model", Model);
        builder.AddComponentParameter(2, "Title", Title);
        builder.AddComponentParameter(3, "YesText", YesText);
        builder.AddComponentParameter(4, "NoText", ChangeEmailModalResx.Cancel);
        builder.AddComponentParameter(5, "YesClick", EventCallback.Factory.Create(this, OnYesClickAsync));
        builder.AddComponentParameter(6, "Size", ModalSize.Default);
        builder.AddComponentParameter(7, "ValidationSummaryEnabled", ValidationSummaryEnabled);
        builder.AddComponentParameter(8, "Show", EventCallback.Factory.Create(this, OnShow));
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(body =>
        {
            if (DisplayEmailValidationText)
            {
                body.OpenElement(10, "p");
                // The resource text is cast to MarkupString so its HTML is rendered rather than
                // escaped.
                body.AddContent(11, (MarkupString)ChangeEmailModalResx.ValidationEmailInfo);
                body.CloseElement();
                body.OpenElement(13, "p");
                body.AddAttribute(14, "class", "small text-muted");
                body.AddContent(15, ChangeEmailModalResx.SpamInfo);
                body.CloseElement();
                return;
            }

            body.OpenElement(16, "div");
            body.AddAttribute(17, "class", "form-floating");

            body.OpenComponent<InputText>(18);
            body.AddComponentParameter(19, "id", "Email");
            body.AddComponentParameter(20, "placeholder", "Email");
            body.AddComponentParameter(21, "disabled", _IsLoading);
            body.AddComponentParameter(22, "class", "form-control");
            body.AddComponentParameter(23, "Value", Model.Email);
            body.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Email = value));
            // ValueExpression tells InputText which model field it edits so the edit context can
            // attach validation state to it; Label and ValidationMessage use the same Model.Email
            // expression to target that field.
            body.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => Model.Email));
            body.CloseComponent();

            body.OpenComponent<Label>(27);
            body.AddComponentParameter(28, "For", (Expression<Func<object>>)(() => Model.Email));
            body.CloseComponent();

            body.OpenComponent<ValidationMessage<string>>(30);
            body.AddComponentParameter(31, "For", (Expression<Func<string>>)(() => Model.Email));
            body.CloseComponent();

            body.CloseElement();
        }));
        builder.AddComponentParameter(32, "FooterContent", (RenderFragment)(footer =>
        {
            if (DisplayEmailValidationText)
            {
                footer.OpenElement(33, "button");
                footer.AddAttribute(34, "type", "button");
                footer.AddAttribute(35, "class", "btn btn-dark");
                footer.AddAttribute(36, "disabled", _IsLoading);
                footer.AddAttribute(37, "data-bs-dismiss", "modal");
                footer.AddContent(38, ChangeEmailModalResx.Close);
                footer.CloseElement();
                return;
            }

            footer.OpenElement(39, "button");
            footer.AddAttribute(40, "type", "button");
            footer.AddAttribute(41, "class", "btn btn-dark");
            footer.AddAttribute(42, "disabled", _IsLoading);
            footer.AddAttribute(43, "data-bs-dismiss", "modal");
            footer.AddContent(44, ChangeEmailModalResx.Cancel);
            footer.CloseElement();

            // Calls the same OnYesClickAsync as the modal's YesClick.
            footer.OpenComponent<Button>(46);
            footer.AddComponentParameter(47, "Type", "button");
            footer.AddComponentParameter(48, "CssClass", "btn btn-primary event-change-email");
            footer.AddComponentParameter(49, "Disabled", _IsLoading);
            footer.AddComponentParameter(50, "IsLoading", _IsLoading);
            footer.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnYesClickAsync));
            footer.AddComponentParameter(52, "ChildContent", (RenderFragment)(content => content.AddContent(53, YesText)));
            footer.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(54, value => _ModalFormConfirm = (ModalFormConfirm<EmailModel>)value);
        builder.CloseComponent();
    }

    [Parameter]
    public EventCallback<EmailModel> Change { get; set; }

    [Parameter]
    public ChangeEmailModalModeEnums Mode { get; set; }

    /// <summary>
    /// Not a Blazor parameter, so it is assigned directly on the instance; OnShow sets it back to
    /// false so each opening starts on the input form.
    /// </summary>
    public bool DisplayEmailValidationText { get; set; } = false;

    /// <summary>
    /// Any mode other than Validate, including the enum's default value, falls back to the change
    /// wording; YesText follows the same rule.
    /// </summary>
    private string Title
    {
        get
        {
            switch (Mode)
            {
                case ChangeEmailModalModeEnums.Validate:
                    return ChangeEmailModalResx.TitleValidate;
                default:
                    return ChangeEmailModalResx.TitleChange;

            }
        }
    }

    private string YesText
    {
        get
        {
            switch (Mode)
            {
                case ChangeEmailModalModeEnums.Validate:
                    return ChangeEmailModalResx.Validate;
                default:
                    return ChangeEmailModalResx.Update;

            }
        }
    }

    [Parameter]
    public bool ValidationSummaryEnabled { get; set; } = true;

    [Parameter]
    public EmailModel Model { get; set; } = new EmailModel();

    /// <summary>
    /// A failed validation, or a null reference (null == true is false), ends the click with no
    /// callback. StateHasChanged runs before the await so the disabled, loading UI shows while the
    /// parent works. The finally block clears the flag even when the callback throws, and because
    /// this handler is an EventCallback bound to this component, Blazor re-renders it afterwards so
    /// the controls re-enable.
    /// </summary>
    private async Task OnYesClickAsync()
    {
        if (_ModalFormConfirm?.Validate() == true)
        {
            try
            {
                _IsLoading = true;

                StateHasChanged();

                await Change.InvokeAsync(Model);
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
    }

    private void OnShow()
    {
        DisplayEmailValidationText = false;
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
    /// Rewrites any error code that contains "Email" in any letter case to exactly "Email", the
    /// bound model property. The rewrite mutates the caller's error objects. For example,
    /// "DuplicateEmail" becomes "Email", while "UserLocked" is unchanged. A successful result skips
    /// the rewrite but is still forwarded.
    /// </summary>
    public void DisplayErrors(IdentityResultModel result)
    {
        if (!result.Succeeded)
        {
            foreach (var err in result.Errors)
            {
                if (err.Code.Contains("Email", StringComparison.InvariantCultureIgnoreCase)) err.Code = "Email";

            }

        }
        _ModalFormConfirm?.DisplayErrors(result);
    }

}
