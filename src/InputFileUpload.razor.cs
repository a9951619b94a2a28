/*
 * Lets the user pick files through a hidden-style InputFile, either inside a drag-and-drop area or
 * inside a small button, and hands the processed files to the parent. When the selection changes,
 * each file is read through InputFileService under the size and image-dimension limits. The
 * results are then passed to up to two callbacks: one multipart body and one list of
 * BrowserFileModel. While this runs, _IsUploading swaps the content for a loading view. Failures
 * are turned into a localized message in _Error and raised through Error. Afterwards the InputFile
 * is recreated by changing its key, whether the work succeeded or failed.
 */
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Models.Resources;
using ELDELIA.Blazor.Components.Resources;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http.Headers;

namespace ELDELIA.Blazor.Components;

public partial class InputFileUpload : ComponentBase
{

    /// <summary>
    /// Max allowed files (Int)
    /// </summary>
    [Parameter]
    public int MaxAllowedFiles { get; set; } = 10;

    /// <summary>
    /// Max image width in pixels (Int)
    /// </summary>
    [Parameter]
    public int MaxImgWidth { get; set; } = 1280;

    /// <summary>
    /// Max image height in pixels (Int)
    /// </summary>
    [Parameter]
    public int MaxImgHeight { get; set; } = 1280;

    /// <summary>
    /// Max file size in bytes (Long)
    /// </summary>
    [Parameter]
    public long MaxFileSize { get; set; } = 10 * 1024 * 1024; // 10 MB default

    /// <summary>
    /// Returns the error while reading the file (String)
    /// </summary>
    [Parameter]
    public EventCallback<string> Error { get; set; }

    /// <summary>
    /// Reads each selected file under the size and image-dimension limits and returns the
    /// BrowserFileModel whose Data, ContentType and Name are used below.
    /// </summary>
    [Inject]
    private InputFileService InputFileService { get; set; } = default!;

    /// <summary>
    /// Gets one multipart body holding every selected file under the form field "files". The body
    /// is disposed as soon as this handler's task completes, so a receiver must finish sending it
    /// before returning.
    /// </summary>
    [Parameter]
    public EventCallback<MultipartFormDataContent> UploadMultipartFormDataContent { get; set; } = default!;

    /// <summary>
    /// Gets the full list of processed files. The list is built on every selection, whether or not
    /// the multipart callback is set.
    /// </summary>
    [Parameter]
    public EventCallback<List<BrowserFileModel>> UploadBrowserFile { get; set; } = default!;

    /// <summary>
    /// True from the start of a selection until the finally block. While true, both layouts show
    /// LoadingContent, or a small spinner when none is given, instead of ChildContent or the
    /// default icon.
    /// </summary>
    private bool _IsUploading;
    /// <summary>
    /// Used as the render key of the InputFile; assigning a new value makes Blazor discard the old
    /// InputFile and create a fresh one.
    /// </summary>
    private string _InputFileId = HelperService.GenerateUid();
    /// <summary>
    /// Localized error text for the last selection; the empty string means no error and hides the
    /// message line.
    /// </summary>
    private string _Error = string.Empty;
    /// <summary>
    /// Toggled by the drag events of the drop area to add the "drag-over" class; only the drop-zone
    /// layout uses it.
    /// </summary>
    private bool _IsDragOver;

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool DropZone { get; set; }

    /// <summary>
    /// Forwarded unchanged to the input's accept attribute; the default limits the picker to image
    /// types.
    /// </summary>
    [Parameter]
    public string Accept { get; set; } = "image/*";

    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;

    [Parameter]
    public RenderFragment LoadingContent { get; set; } = default!;

    [Parameter]
    public string CssClass { get; set; } = "";

    /// <summary>
    /// Handles one selection: yields to render the loading state, reads every file, then invokes
    /// the callbacks. Exceptions are only recorded inside the inner try; the matching message is
    /// raised after it, and the outer finally always restores the idle state and the input.
    /// </summary>
    async Task OnInputFileChangeAsync(InputFileChangeEventArgs e)
    {
        try
        {
            // 0 means success; 1, 2 and 3 select the too-many-files, too-large and unknown-error
            // messages in the switch below.
            int exceptionEvent = 0;
            try
            {
                _Error = string.Empty;
                _IsUploading = true;

                // Awaiting an unfinished task lets Blazor render the handler's changes so far, so
                // the loading view appears before the files are read.
                await Task.Delay(1);

                // Disposed when the inner try block exits, which is only after both callbacks have
                // been awaited.
                using var content = new MultipartFormDataContent();
                var browserFiles = new List<BrowserFileModel>();
                // GetMultipleFiles throws InvalidOperationException when more files than
                // MaxAllowedFiles were selected, so an over-large selection processes none of
                // them.
                foreach (var browserFile in e.GetMultipleFiles(MaxAllowedFiles))
                {
                    var processedFile = await InputFileService.GetBrowserFileAsync(browserFile, MaxFileSize, MaxImgWidth, MaxImgHeight);
                    browserFiles.Add(processedFile);
                    // The multipart part is only built when someone listens for it, which avoids
                    // copying every file's bytes into a second container for nothing.
                    if (UploadMultipartFormDataContent.HasDelegate)
                    {
                        var fileContent = new ByteArrayContent(processedFile.Data);
                        fileContent.Headers.ContentType = new MediaTypeHeaderValue(processedFile.ContentType);
                        // The field name is passed with its own quotes, so the part's
                        // Content-Disposition carries name="files", and processedFile.Name becomes the
                        // filename.
                        content.Add(fileContent, "\"files\"", processedFile.Name);
                    }
                }
                // Callbacks run only after every file was read, so a failure on any file means
                // neither callback receives anything.
                if (UploadMultipartFormDataContent.HasDelegate)
                {
                    await UploadMultipartFormDataContent.InvokeAsync(content);
                }
                if (UploadBrowserFile.HasDelegate)
                {
                    await UploadBrowserFile.InvokeAsync(browserFiles);
                }
            }
            catch (InvalidOperationException)
            {
                // Mapped to the too-many-files message; this type also covers any
                // InvalidOperationException thrown by the service or a callback.
                exceptionEvent = 1;
            }
            catch (IOException)
            {
                // Mapped to the file-size message.
                exceptionEvent = 2;
            }
            catch
            {
                // Any other exception, including ones thrown from the parent's callbacks, ends up
                // as the generic message.
                exceptionEvent = 3;
            }

            switch (exceptionEvent)
            {
                case 1:
                    _Error = string.Format(InputFileUploadResx.MaxAllowedFilesError, MaxAllowedFiles);
                    await RaiseErrrorAsync();
                    break;

                case 2:
                    // The limit is shown in whole megabytes by integer division, e.g. the default
                    // 10,485,760 bytes gives 10, while 1,572,864 bytes gives 1.
                    _Error = string.Format(InputFileUploadResx.MaxFileSizeError, (MaxFileSize / 1024 / 1024));
                    await RaiseErrrorAsync();
                    break;

                case 3:
                    _Error = ValidationAttributeResx.UnknownError;
                    await RaiseErrrorAsync();
                    break;

                default:
                    break;
            }
        }
        finally
        {
            // Runs on success and on every error path, so the loading view is always removed and
            // the input is recreated.
            _IsUploading = false;
            ClearInputFile();
        }
    }

    /// <summary>
    /// A new key forces a fresh InputFile on the next render, which clears the browser's remembered
    /// selection so picking the same file again raises a change.
    /// </summary>
    void ClearInputFile()
    {
        _InputFileId = HelperService.GenerateUid();
    }

    /// <summary>
    /// Notifies the parent only when a message was actually set, so the default switch branch
    /// raises nothing.
    /// </summary>
    async Task RaiseErrrorAsync()
    {
        if (!string.IsNullOrWhiteSpace(_Error))
        {
            await Error.InvokeAsync(_Error);
        }
    }
    /// <summary>
    /// Renders one of two layouts chosen by DropZone: a drop area with an inline error line, or a
    /// compact button that only turns red on error. Both host the same InputFile wiring.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (DropZone)
        {
            __builder.OpenElement(0, "div");
            // Combines the caller's CssClass with "disabled" and "drag-over" flags; unused flags
            // leave extra spaces, which the class list ignores.
            __builder.AddAttribute(1, "class", "file-drop-area " + CssClass + " " + (Disabled ? "disabled" : String.Empty) + " " + (_IsDragOver ? "drag-over" : String.Empty));
            __builder.AddAttribute(2, "ondragover", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.DragEventArgs>(this, () => _IsDragOver = true));
            __builder.AddAttribute(3, "ondragleave", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.DragEventArgs>(this, () => _IsDragOver = false));
            // Dropping also clears the highlight; the files themselves reach
            // OnInputFileChangeAsync through the InputFile's change event.
            __builder.AddAttribute(4, "ondrop", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.DragEventArgs>(this, () => _IsDragOver = false));
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "text-center");
            {
                if (_IsUploading)
                {
                    if (LoadingContent != null)
                    {
                        __builder.AddContent(7, LoadingContent);
                    }
                    else
                    {
                        __builder.OpenComponent<Spinner>(8);
                        __builder.AddComponentParameter(9, "Type", global::ELDELIA.Blazor.Components.Models.Enums.SpinnerType.BorderSM);
                        __builder.CloseComponent();
                    }
                }
                else if (ChildContent != null)
                {
                    __builder.AddContent(10, ChildContent);
                }
                else
                {
                    __builder.AddMarkupContent(11, "<svg viewBox=\"0 0 24 24\" width=\"20\" height=\"20\" fill=\"currentColor\"><path d=\"M1.816 15.556v.002c0 1.502.584 2.912 1.646 3.972s2.472 1.647 3.974 1.647a5.58 5.58 0 0 0 3.972-1.645l9.547-9.548c.769-.768 1.147-1.767 1.058-2.817-.079-.968-.548-1.927-1.319-2.698-1.594-1.592-4.068-1.711-5.517-.262l-7.916 7.915c-.881.881-.792 2.25.214 3.261.959.958 2.423 1.053 3.263.215l5.511-5.512c.28-.28.267-.722.053-.936l-.244-.244c-.191-.191-.567-.349-.957.04l-5.506 5.506c-.18.18-.635.127-.976-.214-.098-.097-.576-.613-.213-.973l7.915-7.917c.818-.817 2.267-.699 3.23.262.5.501.802 1.1.849 1.685.051.573-.156 1.111-.589 1.543l-9.547 9.549a3.97 3.97 0 0 1-2.829 1.171 3.975 3.975 0 0 1-2.83-1.173 3.973 3.973 0 0 1-1.172-2.828c0-1.071.415-2.076 1.172-2.83l7.209-7.211c.157-.157.264-.579.028-.814L11.5 4.36a.572.572 0 0 0-.834.018l-7.205 7.207a5.577 5.577 0 0 0-1.645 3.971z\"></path></svg>");
                }
                // Each InputFile is bound to OnInputFileChangeAsync and receives the accept,
                // disabled and multiple attributes from the parameters.
                __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputFile>(12);
                __builder.AddComponentParameter(13, "OnChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs>(this, OnInputFileChangeAsync));
                __builder.AddComponentParameter(14, "class", "input-file");
                __builder.AddComponentParameter(15, "accept", Accept);
                __builder.AddComponentParameter(16, "disabled", Disabled);
                // The multiple attribute is only set when more than one file is allowed, so with
                // MaxAllowedFiles of 1 the picker offers a single file.
                __builder.AddComponentParameter(17, "multiple", MaxAllowedFiles > 1);
                // Keyed by _InputFileId so ClearInputFile can replace this component.
                __builder.SetKey(_InputFileId);
                __builder.CloseComponent();
                // Only the drop-zone layout prints the message text; the button layout signals
                // errors through its class alone.
                if (!String.IsNullOrWhiteSpace(_Error))
                {
                    __builder.OpenElement(18, "div");
                    __builder.AddAttribute(19, "class", "text-danger mt-1");
                    __builder.AddAttribute(20, "style", "font-size:80%;");
                    __builder.AddContent(21, _Error);
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(22, "div");
            // In the button layout a non-blank _Error adds "text-danger", which is the only
            // visible trace of a failure there.
            __builder.AddAttribute(23, "class", "btn btn-sm " + CssClass + " " + (Disabled ? "disabled" : String.Empty) + " " + ((!String.IsNullOrWhiteSpace(_Error)) ? "text-danger" : String.Empty));
            // Cancelling mousedown in the browser keeps focus on whatever element had it when the
            // button is clicked.
            __builder.AddAttribute(24, "onmousedown", "event.preventDefault();");
            __builder.OpenElement(25, "div");
            __builder.AddAttribute(26, "class", "d-flex justify-content-center align-items-center");
            __builder.AddAttribute(27, "style", "min-width:30px; min-height:30px;");
            {
                if (_IsUploading)
                {
                    if (LoadingContent != null)
                    {
                        __builder.AddContent(28, LoadingContent);
                    }
                    else
                    {
                        __builder.OpenComponent<Spinner>(29);
                        __builder.AddComponentParameter(30, "Type", global::ELDELIA.Blazor.Components.Models.Enums.SpinnerType.BorderSM);
                        __builder.CloseComponent();
                    }
                }
                else if (ChildContent != null)
                {
                    __builder.AddContent(31, ChildContent);
                }
                else
                {
                    __builder.AddMarkupContent(32, "<svg viewBox=\"0 0 24 24\" width=\"20\" height=\"20\" fill=\"currentColor\"><path d=\"M1.816 15.556v.002c0 1.502.584 2.912 1.646 3.972s2.472 1.647 3.974 1.647a5.58 5.58 0 0 0 3.972-1.645l9.547-9.548c.769-.768 1.147-1.767 1.058-2.817-.079-.968-.548-1.927-1.319-2.698-1.594-1.592-4.068-1.711-5.517-.262l-7.916 7.915c-.881.881-.792 2.25.214 3.261.959.958 2.423 1.053 3.263.215l5.511-5.512c.28-.28.267-.722.053-.936l-.244-.244c-.191-.191-.567-.349-.957.04l-5.506 5.506c-.18.18-.635.127-.976-.214-.098-.097-.576-.613-.213-.973l7.915-7.917c.818-.817 2.267-.699 3.23.262.5.501.802 1.1.849 1.685.051.573-.156 1.111-.589 1.543l-9.547 9.549a3.97 3.97 0 0 1-2.829 1.171 3.975 3.975 0 0 1-2.83-1.173 3.973 3.973 0 0 1-1.172-2.828c0-1.071.415-2.076 1.172-2.83l7.209-7.211c.157-.157.264-.579.028-.814L11.5 4.36a.572.572 0 0 0-.834.018l-7.205 7.207a5.577 5.577 0 0 0-1.645 3.971z\"></path></svg>");
                }
                __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Forms.InputFile>(33);
                __builder.AddComponentParameter(34, "OnChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs>(this, OnInputFileChangeAsync));
                __builder.AddComponentParameter(35, "class", "input-file");
                __builder.AddComponentParameter(36, "accept", Accept);
                __builder.AddComponentParameter(37, "disabled", Disabled);
                __builder.AddComponentParameter(38, "multiple", MaxAllowedFiles > 1);
                __builder.SetKey(_InputFileId);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
