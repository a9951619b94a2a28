/*
 * Renders an auto-growing textarea that sends its text on Enter on desktop and reports typing
 * activity to the parent. Each keystroke or input sets IsWriting, which drives two timers. One
 * repeatedly raises Writing(true) while typing continues; the other turns IsWriting off after 3 s
 * without activity, which raises Writing(false). Text is kept in two-way sync through
 * Text/TextChanged. The height is recomputed in JS whenever Text changes from either side. Mobile
 * detection happens on first render and decides both Enter-to-send and focusing after sending.
 */
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components;

public partial class TextArea : ComponentBase, IDisposable
{
    [Inject]
    private EmojiPickerInterop EmojiPickerInterop { get; set; } = default!;

    [Inject]
    private DeviceInterop DeviceInterop { get; set; } = default!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    /// <summary>
    /// Milliseconds between repeated Writing(true) events while the user keeps typing; it is
    /// applied after the quick first event.
    /// </summary>
    [Parameter]
    public double WritingEventInterval { get; set; } = 2000;

    [Parameter]
    public EventCallback<string> Send { get; set; } = default!;

    [Parameter]
    public EventCallback<bool> Writing { get; set; } = default!;

    [Parameter]
    public string CssClass { get; set; } = string.Empty;

    [Parameter]
    public string Placeholder { get; set; } = string.Empty;

    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> TextChanged { get; set; } = default!;

    [Parameter]
    public int MaxLength { get; set; } = 50_000;

    [Parameter]
    public bool Readonly { get; set; } = false;

    [Parameter]
    public bool Disabled { get; set; } = false;

    /// <summary>
    /// Every set stops the inactivity timer, and a set to true restarts it, so IsWriting stays true
    /// until 3 s after the last keystroke. Only a real change starts or stops the event timer and
    /// reports false.
    /// </summary>
    public bool IsWriting
    {
        get { return _IsWriting; }
        private set
        {
            _WritingResetTimer.Stop();

            if (_IsWriting != value)
            {
                _IsWriting = value;
                if (value)
                {
                    if (!_WritingEventTimer.Enabled)
                    {
                        // A short first interval makes the parent learn of typing quickly; the
                        // Elapsed handler then switches the timer to WritingEventInterval for the
                        // repeats.
                        _WritingEventTimer.Interval = 130; // first event invoked after 130 ms
                        _WritingEventTimer.Start();
                    }
                }
                else
                {
                    _WritingEventTimer.Stop();
                    // Timers fire on thread-pool threads, so the callback is marshalled through
                    // InvokeAsync to the component's dispatcher.
                    _ = InvokeAsync(() => Writing.InvokeAsync(value));
                }
            }

            if (value)
            {
                // Example: keys at 0 ms and 1000 ms give Writing(true) at 130 ms, the inactivity
                // timer fires at 4000 ms, and Writing(false) follows then.
                _WritingResetTimer.Start();
            }
        }
    }

    /// <summary>
    /// Starts as true, so Enter inserts a newline and sending does not focus until detection on
    /// first render says otherwise.
    /// </summary>
    private bool _IsMobile = true;
    private ElementReference _Textarea;
    /// <summary>
    /// Rendered into the keydown preventDefault attribute; it is set when Enter would send and
    /// cleared on keyup, so the newline of a sending Enter is suppressed.
    /// </summary>
    private bool _KeyDownPreventDefault;
    private bool _IsWriting;
    private string _TextareaId = HelperService.GenerateUid();
    /// <summary>
    /// One-shot 3 s inactivity timer whose Elapsed handler sets IsWriting to false.
    /// </summary>
    private System.Timers.Timer _WritingResetTimer = new System.Timers.Timer(3000) { AutoReset = false };
    /// <summary>
    /// Repeating timer that raises Writing with the current IsWriting on each tick.
    /// </summary>
    private System.Timers.Timer _WritingEventTimer = new System.Timers.Timer(2000) { AutoReset = true };

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "textarea");
        __builder.AddAttribute(1, "id", _TextareaId);
        __builder.AddAttribute(2, "class", CssClass);
        __builder.AddAttribute(3, "readonly", Readonly);
        __builder.AddAttribute(4, "disabled", Disabled);
        __builder.AddAttribute(5, "placeholder", Placeholder);
        __builder.AddAttribute(6, "rows", "1");
        __builder.AddAttribute(7, "value", Text);
        __builder.AddAttribute(8, "maxlength", MaxLength);
        __builder.AddAttribute(9, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnInput));
        __builder.AddAttribute(10, "onkeydown", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, OnKeyDown));
        Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventPreventDefaultAttribute(__builder, 11, "onkeydown", _KeyDownPreventDefault);
        __builder.AddAttribute(12, "onkeyup", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, OnKeyUpAsync));
        __builder.AddElementReferenceCapture(15, (__value) => { _Textarea = __value; });
        __builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Enter-to-send and desktop focusing both depend on this result.
            _IsMobile = await DeviceInterop.IsMobileAsync();

            // The timer handlers are attached only once, after the first render, so they are never
            // added twice.
            _WritingResetTimer.Elapsed += (sender, e) =>
            {
                _ = InvokeAsync(() => IsWriting = false);
            };

            _WritingEventTimer.Elapsed += (sender, e) =>
            {
                // After the 130 ms first tick, the interval is switched back to
                // WritingEventInterval, e.g. 2000 ms, for the following ticks.
                if (_WritingEventTimer.Interval != WritingEventInterval)
                {
                    _WritingEventTimer.Interval = WritingEventInterval;
                }

                _ = InvokeAsync(() => Writing.InvokeAsync(IsWriting));
            };
            _WritingEventTimer.Interval = WritingEventInterval;

            await ResizeTextareaAsync();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Compares the incoming Text with the current value before the base call overwrites it;
    /// afterwards the two would always be equal.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        bool hasTextChanged = false;

        if (parameters.TryGetValue<string>(nameof(Text), out var newText) && Text != newText)
        {
            hasTextChanged = true;
        }

        await base.SetParametersAsync(parameters);

        if (hasTextChanged)
        {
            // Resizing is started without awaiting so parameter setting is not delayed by the JS
            // round trip.
            _ = ResizeTextareaAsync();
        }
    }

    /// <summary>
    /// Recomputes the textarea height in the browser. The id is inserted as a JS identifier, so the
    /// element is looked up through the page's global by-id names.
    /// </summary>
    private async Task ResizeTextareaAsync()
    {
        // The height is first reset to auto so scrollHeight measures the content, then capped at
        // CSS max-height or 300 px. Example: scrollHeight 120 with 1 px borders gives 122 px with
        // no scrollbar, while 400 gives 300 px with overflow auto.
        await JSRuntime.InvokeVoidAsync("eval",
            @"(function() {

                let elem = " + _TextareaId + @";

                const style = getComputedStyle(elem, null);
                const verticalBorders = Math.round(parseFloat(style.borderTopWidth) + parseFloat(style.borderBottomWidth));
                const maxHeight = parseFloat(style.maxHeight) || 300;

                elem.style.height = 'auto';

                const newHeight = elem.scrollHeight + verticalBorders;

                elem.style.overflowY = newHeight > maxHeight ? 'auto' : 'hidden';
                elem.style.height = Math.min(newHeight, maxHeight) + 'px';
            })();
        ");
    }

    /// <summary>
    /// Sends the current text and empties the box. The parent receives the text even when it was
    /// empty, and IsWriting ends, which reports Writing(false) if typing was active.
    /// </summary>
    public async Task SendMsgAsync()
    {
        if (!Disabled)
        {
            var text = Text;
            Text = string.Empty;

            // TextChanged is raised only when there was text to clear, so an empty send does not
            // notify a binding change.
            if (text != Text)
            {
                await TextChanged.InvokeAsync(Text);
            }

            // Yields so the cleared value can render before focusing and measuring the height.
            await Task.Delay(1);
            await FocusIfDesktopAsync();
            await ResizeTextareaAsync();
            await Send.InvokeAsync(text);
            IsWriting = false;
        }
    }

    /// <summary>
    /// A sending key only arms preventDefault; the actual send happens in OnKeyUpAsync, so holding
    /// Enter sends once per key release.
    /// </summary>
    private void OnKeyDown(Microsoft.AspNetCore.Components.Web.KeyboardEventArgs e)
    {
        if (MustSendMsg(e))
        {
            _KeyDownPreventDefault = true;
        }
        else
        {
            IsWriting = true;
        }
    }

    /// <summary>
    /// Updates Text locally before notifying the parent, so the box does not wait for the round
    /// trip through the binding.
    /// </summary>
    private void OnInput(ChangeEventArgs e)
    {
        string value = e.Value as string ?? string.Empty;

        if (value != Text)
        {
            Text = value;
            _ = TextChanged.InvokeAsync(value);
            _ = ResizeTextareaAsync();
            IsWriting = true;
        }
    }

    private async Task OnKeyUpAsync(Microsoft.AspNetCore.Components.Web.KeyboardEventArgs e)
    {
        // Clears the flag on every key release so later keydowns are not suppressed.
        _KeyDownPreventDefault = false;

        if (MustSendMsg(e))
        {
            await SendMsgAsync();
        }
    }

    /// <summary>
    /// Sends only on desktop with Enter or NumpadEnter without Shift; Shift+Enter and any Enter on
    /// mobile insert a newline.
    /// </summary>
    private bool MustSendMsg(Microsoft.AspNetCore.Components.Web.KeyboardEventArgs e)
    {
        var mustSend = false;

        if (!_IsMobile && !e.ShiftKey)
        {
            if (string.Equals("Enter", e.Key, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals("NumpadEnter", e.Key, StringComparison.InvariantCultureIgnoreCase))
            {
                mustSend = true;
            }
        }

        return mustSend;
    }

    public async Task InsertTextAtCursorAsync(string text)
    {
        // Uses the element id as a CSS selector for the emoji-picker interop.
        await EmojiPickerInterop.InsertTextAtCursorAsync("#" + _TextareaId, text);
    }

    public async Task FocusAsync()
    {
        await _Textarea.FocusAsync();
    }

    public async Task FocusIfDesktopAsync()
    {
        if (!_IsMobile)
        {
            await FocusAsync();
        }
    }

    public async Task FocusIfMobileAsync()
    {
        if (_IsMobile)
        {
            await FocusAsync();
        }
    }

    /// <summary>
    /// IsWriting is cleared while the timers still exist, because its setter stops them; this also
    /// raises Writing(false) if typing was active.
    /// </summary>
    public void Dispose()
    {
        IsWriting = false;
        _WritingResetTimer?.Dispose();
        _WritingEventTimer?.Dispose();
    }
}
