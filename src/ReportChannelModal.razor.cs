/*
 * Shows a confirmation dialog for reporting a channel, built directly as a render tree around
 * ModalConfirm, with a reason text area, a note and a checkbox that write straight into the
 * Channel model. When the dialog's confirm button fires, OnYesClick sets a loading flag that
 * disables the inputs and the dialog, awaits the parent's YesClick callback, and turns any
 * exception from it into an inline error message. ShowAsync, HideAsync and ToggleAsync act on the
 * captured ModalConfirm instance, so they have no effect before the first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ELDELIA.Blazor.Components.Models;

namespace ELDELIA.Blazor.Components;

public class ReportChannelModal : ComponentBase
{
    #region Parameters

    /// <summary>
    /// The inputs write Reason and LeaveAndRemove into this same instance, so a parent that passes
    /// its own model reads the user's choices from it when YesClick fires.
    /// </summary>
    [Parameter]
    public ReportChannelModel Channel { get; set; } = new();

    [Parameter]
    public EventCallback YesClick { get; set; }

    /// <summary>
    /// Message displayed when an unknown error occurres, shown in a different style
    /// </summary>
    [Parameter]
    public string UnknownErrorRetryLater { get; set; } = Models.Resources.ValidationAttributeResx.UnknownErrorRetryLater;
    #endregion

    /// <summary>
    /// Filled by the reference capture in BuildRenderTree, so it is null until the first render
    /// completes.
    /// </summary>
    private ModalConfirm _ModalConfirm;

    private bool _IsLoading;

    /// <summary>
    /// Set when YesClick throws; cleared at each new confirm attempt and whenever the dialog is
    /// shown or toggled.
    /// </summary>
    private bool _Error;

    /// <summary>
    /// Each integer argument is a sequence number Blazor uses to match frames between renders; keep
    /// each one fixed and unique, including those in the conditional error block, or elements may
    /// be diffed against the wrong frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalConfirm>(0);
        builder.AddComponentParameter(1, "Title", Resources.ReportChannelModalResx.Title);
        builder.AddComponentParameter(2, "YesText", Resources.ReportChannelModalResx.Report);
        builder.AddComponentParameter(3, "NoText", Resources.ReportChannelModalResx.Cancel);
        builder.AddComponentParameter(4, "YesClick", EventCallback.Factory.Create(this, OnYesClick));
        builder.AddComponentParameter(5, "YesCssClass", "event-report-channel");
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
            content.AddAttribute(15, "placeholder", Resources.ReportChannelModalResx.Reason);
            content.AddAttribute(16, "disabled", _IsLoading);
            content.AddAttribute(17, "style", "min-height:80px;");
            content.AddAttribute(18, "id", "report-channel-modal-report-reason");
            content.AddAttribute(19, "value", BindConverter.FormatValue(Channel.Reason));
            content.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, value => { Channel.Reason = value; }, Channel.Reason));
            // Links the onchange binder to the value attribute so the rendered value stays in step
            // with the browser; as a change event it updates Reason when the text area loses
            // focus, not on each keystroke.
            content.SetUpdatesAttributeName("value");
            content.CloseElement();
            content.AddMarkupContent(21, "\r\n                ");
            content.OpenElement(22, "label");
            content.AddAttribute(23, "for", "report-channel-modal-report-reason");
            content.AddContent(24, Resources.ReportChannelModalResx.Reason);
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
            content.AddMarkupContent(25, "\r\n        ");
            content.OpenElement(26, "div");
            content.AddAttribute(27, "class", "mb-3 text-muted small");
            content.AddContent(28, Resources.ReportChannelModalResx.Info);
            content.CloseElement();
            content.AddMarkupContent(29, "\r\n        ");
            content.OpenElement(30, "div");
            content.AddAttribute(31, "class", "mb-2");
            content.OpenElement(32, "div");
            content.AddAttribute(33, "class", "form-check");
            content.OpenElement(34, "input");
            content.AddAttribute(35, "class", "form-check-input");
            content.AddAttribute(36, "type", "checkbox");
            content.AddAttribute(37, "disabled", _IsLoading);
            content.AddAttribute(38, "id", "report-channel-modal-leave-and-remove");
            content.AddAttribute(39, "checked", BindConverter.FormatValue(Channel.LeaveAndRemove));
            content.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => { Channel.LeaveAndRemove = value; }, Channel.LeaveAndRemove));
            content.SetUpdatesAttributeName("checked");
            content.CloseElement();
            content.AddMarkupContent(41, "\r\n                ");
            content.OpenElement(42, "label");
            content.AddAttribute(43, "class", "form-check-label");
            content.AddAttribute(44, "for", "report-channel-modal-leave-and-remove");
            content.AddContent(45, Resources.ReportChannelModalResx.Block);
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
            if (_Error)
            {
                content.OpenElement(46, "div");
                content.AddAttribute(47, "class", "validation-message");
                content.AddContent(48, UnknownErrorRetryLater);
                content.CloseElement();
            }
        }));
        builder.AddComponentReferenceCapture(49, reference => _ModalConfirm = (ModalConfirm)reference);
        builder.CloseComponent();
    }

    private async Task OnYesClick()
    {
        try
        {
            // StateHasChanged here renders the disabled inputs and the cleared error before the
            // await, which lasts as long as the parent's work.
            _Error = false;
            _IsLoading = true;
            StateHasChanged();
            await YesClick.InvokeAsync();
        }
        catch
        {
            // Any exception from the callback is absorbed here and shown as
            // UnknownErrorRetryLater; the method itself then completes normally.
            _Error = true;
        }
        finally
        {
            // Runs on success and failure alike; because the callback that invokes this method
            // targets this component, Blazor re-renders it afterwards and the inputs come back
            // enabled.
            _IsLoading = false;
        }
    }

    public async Task ShowAsync()
    {
        if (_ModalConfirm != null)
        {
            // Clearing first keeps a message from an earlier failed attempt from showing when the
            // dialog reopens; HideAsync leaves the flag as it is.
            _Error = false;
            await _ModalConfirm.ShowAsync();
        }
    }

    public async Task HideAsync()
    {
        if (_ModalConfirm != null)
        {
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
