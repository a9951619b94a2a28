/*
 * Renders a chat composer with an emoji toggle or dropdown, an image picker, a textarea and a send
 * button, plus a thumbnail strip and a too-many-images warning above them. Each picked image is
 * read twice through InputFileService: once for the attachment and once for a base64 thumbnail.
 * The results go into two parallel lists that DeleteImage and ClearInputImages keep aligned. A
 * send starts at the send button and goes into the TextArea child. That child's Send callback is
 * wired to OnSendMsgAsync, which passes the text and the current attachment list to the parent's
 * Send callback and resets the images. _TextArea is captured only during rendering, so every call
 * through it checks for null first.
 */
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Resources;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components;
public class TextCompose : ComponentBase
{
    #region Parameters
    /// <summary>
    /// Consulted once, after the first render, to decide the mobile-only behaviour of the picker
    /// and textarea.
    /// </summary>
    [Inject]
    private DeviceInterop DeviceInterop { get; set; } = null!;

    [Inject]
    private InputFileService InputFileService { get; set; } = null!;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Parameter]
    public EventCallback<TextComposeSendModel> Send { get; set; }

    /// <summary>
    /// Passed through unchanged to the TextArea, which raises it.
    /// </summary>
    [Parameter]
    public EventCallback<bool> Writing { get; set; }

    [Parameter]
    public EventCallback<string> TextChanged { get; set; }

    /// <summary>
    /// When true, the picker sits in a Bootstrap dropdown toggled by data-bs-toggle, and
    /// _IsEmojiVisible never becomes true. When false, the picker is rendered inline below the
    /// composer and shown or hidden through _IsEmojiVisible.
    /// </summary>
    [Parameter]
    public bool DropdownEmoji { get; set; } = false;

    [Parameter]
    public bool Disabled
    {
        get { return _Disabled; }
        // Disabling also closes the inline picker and clears the warning. Re-enabling restores
        // neither.
        set
        {
            _Disabled = value;

            if (value)
            {
                _IsEmojiVisible = false;
                _ToMuchImages = false;
            }
        }
    }

    [Parameter]
    public string Text
    {
        get { return _Text; }
        // Acts only on a real change, so a parent re-render that passes the same text does not
        // raise TextChanged again. Any edit also clears the too-many-images warning. TextChanged
        // is invoked without being awaited.
        set
        {
            if (_Text != value)
            {
                _ToMuchImages = false;
                _Text = value;
                TextChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public bool ShowInputFile { get; set; } = true;

    [Parameter]
    public string Placeholder { get; set; } = TextComposeResx.Message;

    [Parameter]
    public int MaxLength { get; set; } = 1000;
    #endregion

    #region Fields
    /// <summary>
    /// Added to every element so this component's scoped CSS applies. The inline SVG markup carries
    /// the same attribute text literally, so the two must stay identical.
    /// </summary>
    private const string CssScope = "b-1fy38uqh02";

    private bool _Disabled;
    private string _Text = string.Empty;
    private TextArea _TextArea = null!;
    private EmojiPicker _EmojiPicker = null!;
    /// <summary>
    /// Starts as true and is replaced after the first render. No re-render is requested there, so
    /// the textarea's Readonly value picks up the real answer only on the next render.
    /// </summary>
    private bool _IsMobile = true;
    private bool _IsEmojiVisible = false;
    /// <summary>
    /// True while selected files are being read. It shows the spinner and disables sending. Setting
    /// it to false in the middle of a read stops the reading loop.
    /// </summary>
    private bool _IsInputImageOpening = false;
    private bool _ToMuchImages = false;
    private string _InputImageId = HelperService.GenerateUid();


    public const int MAX_INPUT_IMAGES = 10;
    /// <summary>
    /// 10 * 1024 * 1024 * 3 = 31,457,280 bytes (30 MiB), passed as the size limit on every read of
    /// a picked file.
    /// </summary>
    public const long MAX_ALLOWED_SIZE = 10 * 1024 * 1024 * 3;
    /// <summary>
    /// Parallel lists: _InputImages64[i] is always the thumbnail of _InputImages[i], and both are
    /// added and removed together.
    /// </summary>
    private List<BrowserFileModel> _InputImages = new();
    private List<string> _InputImages64 = new();
    #endregion

    #region Rendering
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The strip also appears while loading and before any thumbnail exists, so the spinner has
        // a place to render.
        if (_IsInputImageOpening || _InputImages64.Any())
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "image-container");
            // Preventing the default on mousedown stops clicks in the strip from taking focus away
            // from the textarea.
            builder.AddAttribute(2, "onmousedown", "event.preventDefault();");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "type", "button");
            builder.AddAttribute(9, "class", "btn-close");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearInputImages));
            builder.AddAttribute(11, CssScope);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(12, "\r\n        ");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "image-viewer");
            builder.AddAttribute(15, CssScope);

            for (int index = 0; index < _InputImages64.Count; index++)
            {
                // A C# for loop shares one variable across iterations, so the index is copied and
                // each remove button deletes its own image.
                int imageIndex = index;

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "img");
                builder.AddAttribute(18, "style", $"background-image:url('{_InputImages64[imageIndex]}');");
                builder.AddAttribute(19, CssScope);
                builder.OpenElement(20, "button");
                builder.AddAttribute(21, "type", "button");
                builder.AddAttribute(22, "class", "btn-close");
                builder.AddAttribute(23, "aria-label", "Close");
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteImage(imageIndex)));
                builder.AddAttribute(25, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_IsInputImageOpening)
            {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "loading");
                builder.AddAttribute(28, CssScope);
                builder.OpenComponent<Spinner>(29);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        if (_ToMuchImages)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "text-danger small text-center mb-1");
            builder.AddAttribute(32, CssScope);
            builder.AddContent(33, string.Format(TextComposeResx.MaxPicturesError, MAX_INPUT_IMAGES));
            builder.CloseElement();
        }

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "text-compose px-2 px-md-3 py-1 py-md-2");
        builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideEmojiOnlyIfMobile));
        builder.AddAttribute(37, CssScope);

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "dropup drop-emoji");
        builder.AddAttribute(40, CssScope);

        builder.OpenElement(41, "button");
        builder.AddAttribute(42, "type", "button");
        builder.AddAttribute(43, "class", "btn btn-sm px-1");
        builder.AddAttribute(44, "disabled", Disabled);
        // Example: with DropdownEmoji false, a click turns false into true and true into false.
        // With DropdownEmoji true, the result is always false and Bootstrap handles the menu.
        builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _IsEmojiVisible = !_IsEmojiVisible && !DropdownEmoji));
        builder.AddAttribute(46, "data-bs-toggle", DropdownEmoji ? "dropdown" : string.Empty);
        builder.AddAttribute(47, "data-bs-auto-close", "outside");
        builder.AddAttribute(48, "aria-expanded", "false");
        // Stopping propagation keeps this click from reaching the outer div's
        // HideEmojiOnlyIfMobile. On mobile, that handler would otherwise close the picker this
        // click just opened.
        builder.AddEventStopPropagationAttribute(49, "onclick", true);
        builder.AddAttribute(50, "onmousedown", "event.preventDefault();");
        builder.AddAttribute(51, CssScope);

        // The icon becomes a close cross while the inline picker is open and is a smiley
        // otherwise.
        if (_IsEmojiVisible && !DropdownEmoji)
        {
            builder.AddMarkupContent(52, "<svg viewBox=\"0 0 24 24\" width=\"20\" height=\"20\" fill=\"currentColor\" b-1fy38uqh02><path d=\"m19.1 17.2-5.3-5.3 5.3-5.3-1.8-1.8-5.3 5.4-5.3-5.3-1.8 1.7 5.3 5.3-5.3 5.3L6.7 19l5.3-5.3 5.3 5.3 1.8-1.8z\" b-1fy38uqh02></path></svg>");
        }
        else
        {
            builder.AddMarkupContent(53, "<svg viewBox=\"0 0 24 24\" width=\"20\" height=\"20\" fill=\"currentColor\" b-1fy38uqh02><path d=\"M9.153 11.603c.795 0 1.439-.879 1.439-1.962s-.644-1.962-1.439-1.962-1.439.879-1.439 1.962.644 1.962 1.439 1.962zm-3.204 1.362c-.026-.307-.131 5.218 6.063 5.551 6.066-.25 6.066-5.551 6.066-5.551-6.078 1.416-12.129 0-12.129 0zm11.363 1.108s-.669 1.959-5.051 1.959c-3.505 0-5.388-1.164-5.607-1.959 0 0 5.912 1.055 10.658 0zM11.804 1.011C5.609 1.011.978 6.033.978 12.228s4.826 10.761 11.021 10.761S23.02 18.423 23.02 12.228c.001-6.195-5.021-11.217-11.216-11.217zM12 21.354c-5.273 0-9.381-3.886-9.381-9.159s3.942-9.548 9.215-9.548 9.548 4.275 9.548 9.548c-.001 5.272-4.109 9.159-9.382 9.159zm3.108-9.751c.795 0 1.439-.879 1.439-1.962s-.644-1.962-1.439-1.962-1.439.879-1.439 1.962.644 1.962 1.439 1.962z\" b-1fy38uqh02></path></svg>");
        }

        builder.CloseElement();

        // The dropdown variant is always present in the markup, so Bootstrap can open and close it
        // without a re-render.
        if (DropdownEmoji)
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "dropdown-menu px-2 py-1");
            builder.AddAttribute(56, "style", "width:304px;");
            builder.AddAttribute(57, CssScope);
            builder.OpenComponent<EmojiPicker>(58);
            builder.AddComponentParameter(59, "OnSelected", EventCallback.Factory.Create<string>(this, OnEmojiSelectedAsync));
            builder.AddComponentReferenceCapture(60, value => _EmojiPicker = (EmojiPicker)value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        if (ShowInputFile)
        {
            builder.OpenElement(61, "label");
            // The label wraps a hidden file input and takes the click. It gets a disabled class
            // because a label has no disabled attribute of its own.
            builder.AddAttribute(62, "class", "btn btn-sm px-1 " + (Disabled || _IsInputImageOpening ? "disabled" : ""));
            builder.AddAttribute(63, "onmousedown", "event.preventDefault();");
            builder.AddAttribute(64, CssScope);
            builder.OpenComponent<InputFile>(65);
            builder.AddComponentParameter(66, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputImageChangeAsync));
            builder.AddComponentParameter(67, "disabled", Disabled || _IsInputImageOpening);
            builder.AddComponentParameter(68, "class", "input-file");
            builder.AddComponentParameter(69, "accept", "image/*");
            builder.AddComponentParameter(70, "multiple", true);
            builder.SetKey(_InputImageId);
            builder.CloseComponent();
            builder.AddMarkupContent(71, "\r\n            ");
            builder.AddMarkupContent(72, "<svg viewBox=\"0 0 24 24\" width=\"20\" height=\"20\" fill=\"currentColor\" b-1fy38uqh02><path d=\"M1.816 15.556v.002c0 1.502.584 2.912 1.646 3.972s2.472 1.647 3.974 1.647a5.58 5.58 0 0 0 3.972-1.645l9.547-9.548c.769-.768 1.147-1.767 1.058-2.817-.079-.968-.548-1.927-1.319-2.698-1.594-1.592-4.068-1.711-5.517-.262l-7.916 7.915c-.881.881-.792 2.250.214 3.261.959.958 2.423 1.053 3.263.215l5.511-5.512c.28-.28.267-.722.053-.936l-.244-.244c-.191-.191-.567-.349-.957.04l-5.506 5.506c-.18.18-.635.127-.976-.214-.098-.097-.576-.613-.213-.973l7.915-7.917c.818-.817 2.267-.699 3.23.262.5.501.802 1.1.849 1.685.051.573-.156 1.111-.589 1.543l-9.547 9.549a3.970 3.970 0 0 1-2.829 1.171 3.975 3.975 0 0 1-2.830-1.173 3.973 3.973 0 0 1-1.172-2.828c0-1.071.415-2.076 1.172-2.830l7.209-7.211c.157-.157.264-.579.028-.814L11.5 4.36a.572.572 0 0 0-.834.018l-7.205 7.207a5.577 5.577 0 0 0-1.645 3.971z\" b-1fy38uqh02></path></svg>");
            builder.CloseElement();
        }

        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "flex-fill");
        builder.AddAttribute(75, CssScope);
        builder.OpenComponent<TextArea>(76);
        builder.AddComponentParameter(77, "CssClass", "w-100 border-0 p-2");
        // The textarea is read-only only while the inline picker is open on a mobile device.
        builder.AddComponentParameter(78, "Readonly", _IsEmojiVisible && _IsMobile);
        builder.AddComponentParameter(79, "Disabled", Disabled);
        builder.AddComponentParameter(80, "Placeholder", Placeholder);
        builder.AddComponentParameter(81, "Send", EventCallback.Factory.Create<string>(this, OnSendMsgAsync));
        builder.AddComponentParameter(82, "MaxLength", MaxLength);
        builder.AddComponentParameter(83, "Writing", EventCallback.Factory.Create(this, Writing));
        builder.AddComponentParameter(84, "Text", Text);
        // Edits from the textarea go through the Text setter, which raises TextChanged and clears
        // the warning.
        builder.AddComponentParameter(85, "TextChanged", EventCallback.Factory.Create<string>(this, value => Text = value));
        builder.AddComponentReferenceCapture(86, value => _TextArea = (TextArea)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(87, "\r\n    ");

        builder.OpenElement(88, "button");
        builder.AddAttribute(89, "type", "button");
        builder.AddAttribute(90, "class", "btn btn-sm px-1");
        // Sending is blocked while images are still being read, so a message cannot go out with
        // only part of its attachments.
        builder.AddAttribute(91, "disabled", Disabled || _IsInputImageOpening);
        builder.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendMsgAsync));
        builder.AddEventStopPropagationAttribute(93, "onclick", true);
        builder.AddAttribute(94, "onmousedown", "event.preventDefault();");
        builder.AddAttribute(95, CssScope);
        builder.AddMarkupContent(96, "<svg viewBox=\"0 0 24 24\" width=\"20\" height=\"20\" fill=\"currentColor\" b-1fy38uqh02><path d=\"M1.101 21.757 23.8 12.028 1.101 2.3l.011 7.912 13.623 1.816-13.623 1.817-.011 7.912z\" b-1fy38uqh02></path></svg>");
        builder.CloseElement();

        builder.CloseElement();

        // The inline picker is rendered after the whole composer row, below it.
        if (!DropdownEmoji && _IsEmojiVisible)
        {
            builder.OpenElement(97, "div");
            builder.AddAttribute(98, CssScope);
            builder.OpenComponent<EmojiPicker>(99);
            builder.AddComponentParameter(100, "OnSelected", EventCallback.Factory.Create<string>(this, OnEmojiSelectedAsync));
            builder.AddComponentReferenceCapture(101, value => _EmojiPicker = (EmojiPicker)value);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
    #endregion

    #region Lifecycle
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Runs only on the first render, because the device type does not change during the
            // component's life.
            _IsMobile = await DeviceInterop.IsMobileAsync();
        }
    }
    #endregion

    #region Events
    private async Task SendMsgAsync()
    {
        // Repeats the send button's disabled rule, and also covers the textarea reference not yet
        // being captured.
        if (_TextArea != null && !Disabled && !_IsInputImageOpening)
        {
            await _TextArea.SendMsgAsync();
        }
    }

    private async Task OnSendMsgAsync(string text)
    {
        _ToMuchImages = false;
        // Keeps a reference to the current list before it is reset. ClearInputImages assigns new
        // lists instead of clearing these, so files still holds the attachments. Example: with 3
        // images attached, the composer empties and the parent receives all 3.
        var files = _InputImages;

        // Skips the reset and the extra render when there is nothing to clear.
        if (files.Any())
        {
            ClearInputImages();
            StateHasChanged();
        }

        await Send.InvokeAsync(new()
        {
            Text = text,
            Attachments = files
        });
    }

    private async Task OnInputImageChangeAsync(InputFileChangeEventArgs e)
    {
        try
        {
            // Example: with 4 images attached and 7 newly selected, 4 + 7 = 11 > 10. The warning
            // shows and nothing is read. The return still runs the finally block.
            if (e.FileCount + _InputImages.Count > MAX_INPUT_IMAGES)
            {
                _ToMuchImages = true;

                return;
            }

            _IsInputImageOpening = true;
            _ToMuchImages = false;

            StateHasChanged();

            // GetMultipleFiles throws when more files are selected than the maximum. The count
            // check above keeps the selection within that limit.
            var browserFiles = e.GetMultipleFiles(MAX_INPUT_IMAGES);

            foreach (var file in browserFiles)
            {
                //原圖
                var browserFile = await InputFileService.GetBrowserFileAsync(file, MAX_ALLOWED_SIZE, 1280, 1280);
                // The same file is read a second time with 240 by 240 instead of 1280 by 1280 and
                // converted to base64. The string is used as the thumbnail's background-image URL.
                var browserFileThumb = await InputFileService.GetBrowserFileAsync(file, MAX_ALLOWED_SIZE, 240, 240);
                string base64 = await InputFileService.ConvertToBase64Async(browserFileThumb);

                // If ClearInputImages runs during the awaits above, the flag becomes false. The
                // file just read and all remaining files are then dropped, so the cleared strip is
                // not filled again.
                if (!_IsInputImageOpening) break;

                _InputImages.Add(browserFile);
                _InputImages64.Add(base64);
            }
        }
        catch
        {
            throw;
        }
        finally
        {
            // Runs after the early return, the break and any exception. It hides the spinner,
            // re-renders and refocuses the textarea on desktop.
            _IsInputImageOpening = false;

            StateHasChanged();

            await FocusIfDesktopAsync();
        }
    }

    /// <summary>
    /// The same index is removed from both lists to keep them aligned.
    /// </summary>
    private void DeleteImage(int index)
    {
        _InputImages64.RemoveAt(index);
        _InputImages.RemoveAt(index);
    }

    /// <summary>
    /// Assigns new lists instead of calling Clear, so a list already passed to Send keeps its
    /// files. The new id recreates the InputFile.
    /// </summary>
    public void ClearInputImages()
    {
        _IsInputImageOpening = false;
        _ToMuchImages = false;
        _InputImages = new();
        _InputImages64 = new();
        _InputImageId = HelperService.GenerateUid();

        StateHasChanged();
    }

    private async Task OnEmojiSelectedAsync(string emoji)
    {
        if (_TextArea != null)
        {
            // The emoji goes in at the textarea's cursor instead of at the end of the text.
            await _TextArea.InsertTextAtCursorAsync(emoji);
        }
    }

    private void HideEmojiOnlyIfMobile()
    {
        // On desktop, the inline picker stays open until its button is clicked again.
        if (_IsMobile)
        {
            _IsEmojiVisible = false;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Does nothing until the textarea reference has been captured by the first render. The two
    /// methods below follow the same rule.
    /// </summary>
    public async Task FocusAsync()
    {
        if (_TextArea != null)
        {
            await _TextArea.FocusAsync();
        }
    }

    public async Task FocusIfDesktopAsync()
    {
        if (_TextArea != null)
        {
            await _TextArea.FocusIfDesktopAsync();
        }
    }

    public async Task FocusIfMobileAsync()
    {
        if (_TextArea != null)
        {
            await _TextArea.FocusIfMobileAsync();
        }
    }
    #endregion
}
