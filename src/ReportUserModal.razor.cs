/*
 * Shows a confirmation dialog for reporting a user, rendered as a tree around ModalConfirm with a
 * reason text area and, unless User.BlockDisabled is set, a checkbox to also block the user, with
 * extra text shown while that box is ticked. Both inputs write into the User model that the parent
 * reads when its YesClick callback runs. OnYesClick disables the inputs while that callback is
 * awaited and shows a generic error message if it throws; ShowAsync and ToggleAsync clear that
 * message before opening the dialog through the captured ModalConfirm.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ELDELIA.Blazor.Components.Models;

namespace ELDELIA.Blazor.Components;

public class ReportUserModal : ComponentBase
{
    #region Parameters

    /// <summary>
    /// Shared with the parent: Reason and Block are written here by the inputs, and BlockDisabled
    /// decides at each render whether the block option appears at all.
    /// </summary>
    [Parameter]
    public ReportUserModel User { get; set; } = new();

    [Parameter]
    public EventCallback YesClick { get; set; }

    /// <summary>
    /// Message displayed when an unknown error occurres, shown in a different style
    /// </summary>
    [Parameter]
    public string UnknownErrorRetryLater { get; set; } = Models.Resources.ValidationAttributeResx.UnknownErrorRetryLater;

    #endregion

    /// <summary>
    /// Assigned by the reference capture at the end of BuildRenderTree; until the first render it
    /// is null and the show, hide and toggle methods return without doing anything.
    /// </summary>
    private ModalConfirm _ModalConfirm;

    /// <summary>
    /// True while YesClick is awaited; disables both inputs and is passed to ModalConfirm as
    /// Disabled.
    /// </summary>
    private bool _IsLoading;

    private bool _Error;

    /// <summary>
    /// Sequence numbers must stay fixed per position in the code; the block and error branches keep
    /// their own numbers so frames line up whichever branches render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalConfirm>(0);
        builder.AddComponentParameter(1, "Title", Resources.ReportUserModalResx.Title);
        builder.AddComponentParameter(2, "YesText", Resources.ReportUserModalResx.Report);
        builder.AddComponentParameter(3, "NoText", Resources.ReportUserModalResx.Cancel);
        builder.AddComponentParameter(4, "YesClick", EventCallback.Factory.Create(this, OnYesClick));
        builder.AddComponentParameter(5, "YesCssClass", "event-report-user");
        builder.AddComponentParameter(6, "Size", ModalSize.Default);
        builder.AddComponentParameter(7, "Disabled", _IsLoading);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", "mb-2");
            content.OpenElement(11, "div");
            content.AddAttribute(12, "class", "form-floating");
            content.OpenElement(13, "textarea");
            content.AddAttribute(14, "class", "form-control");
            content.AddAttribute(15, "placeholder", Resources.ReportUserModalResx.Reason);
            content.AddAttribute(16, "disabled", _IsLoading);
            content.AddAttribute(17, "style", "min-height:80px;");
            content.AddAttribute(18, "id", "block-modal-confirm-report-reason");
            content.AddAttribute(19, "value", BindConverter.FormatValue(User.Reason));
            content.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, value => { User.Reason = value; }, User.Reason));
            content.SetUpdatesAttributeName("value");
            content.CloseElement();
            content.AddMarkupContent(21, "\r\n                ");
            content.OpenElement(22, "label");
            content.AddAttribute(23, "for", "block-modal-confirm-report-reason");
            content.AddContent(24, Resources.ReportUserModalResx.Reason);
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(25, "\r\n        ");
            content.OpenElement(26, "div");
            content.AddAttribute(27, "class", "mb-3 text-muted small");
            content.AddContent(28, Resources.ReportUserModalResx.Info);
            content.CloseElement();
            // When BlockDisabled is true the checkbox is not rendered, so User.Block keeps
            // whatever value the model already had.
            if (!User.BlockDisabled)
            {
                content.OpenElement(29, "div");
                content.AddAttribute(30, "class", "mb-2");
                content.OpenElement(31, "div");
                content.AddAttribute(32, "class", "form-check");
                content.OpenElement(33, "input");
                content.AddAttribute(34, "class", "form-check-input");
                content.AddAttribute(35, "type", "checkbox");
                content.AddAttribute(36, "disabled", _IsLoading);
                content.AddAttribute(37, "id", "report-modal-confirm-block-member");
                content.AddAttribute(38, "checked", BindConverter.FormatValue(User.Block));
                content.AddAttribute(39, "onchange", EventCallback.Factory.CreateBinder(this, value => { User.Block = value; }, User.Block));
                content.SetUpdatesAttributeName("checked");
                content.CloseElement();
                content.AddMarkupContent(40, "\r\n                    ");
                content.OpenElement(41, "label");
                content.AddAttribute(42, "class", "form-check-label");
                content.AddAttribute(43, "for", "report-modal-confirm-block-member");
                content.AddContent(44, Resources.ReportUserModalResx.Block);
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
                // Example: ticking the box makes the binder set Block to true and re-render this
                // component, which reaches this branch and adds the BlockInfo note; unticking
                // removes it again.
                if (User.Block)
                {
                    content.OpenElement(45, "div");
                    content.AddAttribute(46, "class", "text-muted small");
                    content.AddContent(47, Resources.ReportUserModalResx.BlockInfo);
                    content.CloseElement();
                }
            }
            if (_Error)
            {
                content.OpenElement(48, "div");
                content.AddAttribute(49, "class", "validation-message");
                content.AddContent(50, UnknownErrorRetryLater);
                content.CloseElement();
            }
        }));
        builder.AddComponentReferenceCapture(51, reference => _ModalConfirm = (ModalConfirm)reference);
        builder.CloseComponent();
    }

    private async Task OnYesClick()
    {
        try
        {
            _Error = false;
            _IsLoading = true;
            // Forces a render before the await so the disabled state is visible while the parent's
            // callback runs.
            StateHasChanged();
            await YesClick.InvokeAsync();
        }
        catch
        {
            // Exceptions are not rethrown; the failure is only reported through the message
            // rendered in the dialog body.
            _Error = true;
        }
        finally
        {
            // Blazor re-renders this component when the callback that invoked this method
            // completes, so the cleared flag re-enables the inputs.
            _IsLoading = false;
        }
    }

    public async Task ShowAsync()
    {
        if (_ModalConfirm != null)
        {
            _Error = false;
            await _ModalConfirm.ShowAsync();
        }
    }

    public async Task HideAsync()
    {
        if (_ModalConfirm != null)
        {
            // Hiding does not reset _Error, so only ShowAsync and ToggleAsync clear a previous
            // failure.
            await _ModalConfirm.HideAsync();
        }
    }

    public async Task ToggleAsync()
    {
        if (_ModalConfirm != null)
        {
            _Error = false;
            await _ModalConfirm.ToggleAsync();
        }
    }

}
