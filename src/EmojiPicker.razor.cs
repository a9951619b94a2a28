/*
 * Renders an emoji picker as a column of category tabs above a scrollable list of emoji sections,
 * with a "recent" tab and section placed first when the user has picked emojis before. After the
 * first render, the stored recent list and the grouped emoji set are loaded, and the component
 * renders again; until then only a spinner shows. Clicking a tab scrolls the list to the matching
 * section through the JS interop service, using ids built by NormalizeKey so tab targets and
 * section ids agree. Clicking an emoji raises OnSelected and then updates the usage-ranked list
 * kept in local storage. A separate public method lets the host insert text at the cursor of an
 * input chosen by a selector.
 */
using Blazored.LocalStorage;
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Resources;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ELDELIA.Blazor.Components;

public class EmojiPicker : ComponentBase
{
    #region Injects
    /// <summary>
    /// Browser storage that holds the recent list under the "emoji-picker-recent" key, which is
    /// read, written and removed in this class.
    /// </summary>
    [Inject] private ILocalStorageService LocalStorage { get; set; }

    /// <summary>
    /// Interop service used for scrolling to a section and for inserting text at a cursor.
    /// </summary>
    [Inject] private EmojiPickerInterop EmojiPickerInterop { get; set; }
    #endregion

    #region Parameters
    /// <summary>
    /// Receives the emoji string of each clicked item, before the recent list is updated.
    /// </summary>
    [Parameter] public EventCallback<string> OnSelected { get; set; }

    /// <summary>
    /// Any extra attributes given to the component are splatted onto its root div.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }
    #endregion

    #region Variables
    /// <summary>
    /// Generated once per instance and appended to every section id, so two pickers on one page
    /// never share an element id.
    /// </summary>
    private string _UniqueId = HelperService.GenerateUid();
    /// <summary>
    /// Emoji groups keyed by category name; the key drives the tab target, the section header
    /// lookup and the icon match. Empty means still loading, which shows the spinner.
    /// </summary>
    private List<IGrouping<string, EmojiItem>> Emojis { get; set; } = [];
    /// <summary>
    /// Recent emojis shown in the Recent row, as read from storage at load time; clicks do not
    /// change this list.
    /// </summary>
    private List<EmojiItem> EmojisRecent { get; set; } = [];
    /// <summary>
    /// Working copy that clicks update and that gets written back to storage, kept apart from the
    /// displayed list.
    /// </summary>
    private List<EmojiItem> EmojisRecentToSave { get; set; } = [];
    #endregion

    #region Markup
    /// <summary>
    /// Added as a valueless attribute to every element and repeated inside each icon markup string,
    /// so all of the picker's markup carries the same marker; changing it means changing every
    /// embedded string as well.
    /// </summary>
    private const string ScopeId = "b-la10alflar";

    private const string RecentIcon = "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" b-la10alflar><path d=\"M20.538 11.975a8.563 8.563 0 1 0-17.126 0 8.563 8.563 0 0 0 17.126 0Zm1.412 0c0 5.509-4.466 9.975-9.975 9.975C6.465 21.95 2 17.484 2 11.975 2 6.465 6.466 2 11.975 2c5.509 0 9.975 4.466 9.975 9.975Zm-9.832-5.27v5.692l4.386 2.627a.706.706 0 1 1-.725 1.212l-5.073-3.04v-6.49a.706.706 0 1 1 1.412 0Z\" fill=\"currentColor\" b-la10alflar></path></svg></span>";

    /// <summary>
    /// Category names are matched case-insensitively against group keys. The array index also
    /// offsets the render sequence number (26 + index), so the nine entries take 26 to 34 and 35 is
    /// the text fallback; a tenth entry would reach 35.
    /// </summary>
    private static readonly (string Category, string Icon)[] CategoryIcons =
    [
        ("Smileys & Emotion", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" b-la10alflar><path fill=\"currentColor\" d=\"M12 22.1C6.4 22.1 1.9 17.6 1.9 12S6.4 1.9 12 1.9 22.1 6.4 22.1 12 17.6 22.1 12 22.1zm0-18.6c-4.7 0-8.5 3.8-8.5 8.5s3.8 8.5 8.5 8.5 8.5-3.8 8.5-8.5-3.8-8.5-8.5-8.5z\" b-la10alflar></path><path fill=\"currentColor\" d=\"M8.9 11.6c.7 0 1.3-.7 1.3-1.5s-.6-1.5-1.3-1.5-1.3.7-1.3 1.5.6 1.5 1.3 1.5zM17.1 13.6c-1.1.1-3 .4-5 .4s-4-.3-5-.4c-.4 0-.6.3-.4.7 1.1 2 3.1 3.5 5.5 3.5 2.3 0 4.4-1.5 5.5-3.5.1-.3-.2-.7-.6-.7zM12.3 16c-2.6 0-4.1-1-4.2-1.6 0 0 4.4.9 8 0 0 0-.5 1.6-3.8 1.6zM15.1 11.6c.7 0 1.3-.7 1.3-1.5s-.6-1.5-1.3-1.5-1.3.7-1.3 1.5.6 1.5 1.3 1.5z\" b-la10alflar></path></svg></span>"),
        ("People & Body", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" b-la10alflar><path d=\"M16.67 9.76a2.394 2.394 0 0 1 .029-1.226 2.222 2.222 0 0 1 .332-.664 2.114 2.114 0 0 1 1.106-.774A2.32 2.32 0 0 1 18.803 7c1.247 0 2.2.953 2.2 2.2 0 1.247-.953 2.2-2.2 2.2a2.352 2.352 0 0 1-.666-.096 2.219 2.219 0 0 1-.664-.332 2.115 2.115 0 0 1-.774-1.106 2.42 2.42 0 0 1-.028-.106Zm-9.295-.218a2.27 2.27 0 0 1-.143.528 2.163 2.163 0 0 1-.26.46 2.117 2.117 0 0 1-1.106.774 2.31 2.31 0 0 1-.666.096c-1.247 0-2.2-.953-2.2-2.2C3 7.953 3.953 7 5.2 7a2.352 2.352 0 0 1 .666.096 2.182 2.182 0 0 1 .664.332 2.115 2.115 0 0 1 .774 1.106 2.227 2.227 0 0 1 .071.324c.033.227.033.457 0 .684Zm15.418 4.764a3.165 3.165 0 0 1 .207.37V16h-3.95l-.016-.107c-.038-.152-.098-.408-.18-.543a5.534 5.534 0 0 0-.363-.543 7.06 7.06 0 0 0-.587-.686 7.212 7.212 0 0 0-1.627-1.252l-.053-.029c.031-.015.061-.032.094-.047l.06-.03c.599-.268 1.352-.456 2.287-.456.936 0 1.688.188 2.298.462a4.606 4.606 0 0 1 .989.612 4.312 4.312 0 0 1 .715.746c.048.063.09.123.126.18Zm-7.621-6.562a3.543 3.543 0 0 1-.063 1.334 3.397 3.397 0 0 1-.15.457 3.19 3.19 0 0 1-.383.68 3.124 3.124 0 0 1-1.189.973 3.268 3.268 0 0 1-.76.248c-.221.043-.445.064-.67.064-1.84 0-3.25-1.408-3.25-3.25S10.118 5 11.958 5a3.476 3.476 0 0 1 .985.142 3.25 3.25 0 0 1 .98.49 3.124 3.124 0 0 1 1.037 1.333 3.204 3.204 0 0 1 .213.78Zm2.653 8.075c.065.107.123.217.175.33V18H6v-1.85s.023-.054.072-.147a3.81 3.81 0 0 1 .103-.184 4.904 4.904 0 0 1 .309-.46 5.826 5.826 0 0 1 .509-.595 6.287 6.287 0 0 1 1.871-1.323c.03-.013.057-.028.087-.041.86-.388 1.691-.657 3.036-.657s2.202.27 3.078.664a6.37 6.37 0 0 1 1.943 1.356 6.05 6.05 0 0 1 .69.854c.049.074.09.141.127.202Zm-12.873.075L4.945 16H1v-1.324s.04-.088.125-.23c.025-.042.057-.089.091-.14a3.665 3.665 0 0 1 .286-.38 4.214 4.214 0 0 1 .556-.545 4.41 4.41 0 0 1 1-.617c.6-.27 1.352-.457 2.287-.457.936 0 1.689.188 2.287.457l.06.029c.027.012.051.026.077.039-.06.033-.12.066-.178.1a7.14 7.14 0 0 0-1.841 1.543 6.238 6.238 0 0 0-.471.634c-.058.088-.1.167-.152.256-.048.08-.07.148-.101.206-.072.136-.074.323-.074.323Z\" fill=\"currentColor\" b-la10alflar></path></svg></span>"),
        ("Animals & Nature", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" class b-la10alflar><path fill=\"currentColor\" d=\"M7.2 12.2c.608 0 1.1.627 1.1 1.4S7.808 15 7.2 15s-1.1-.627-1.1-1.4.492-1.4 1.1-1.4zm9.7 0c.608 0 1.1.627 1.1 1.4s-.492 1.4-1.1 1.4-1.1-.627-1.1-1.4.492-1.4 1.1-1.4zm4.6-1.1-1.2-2.4c.9-.4 1.7-1.3 2-2.2.3-.7.4-2.1-1-3.5-1-.9-2-1.2-2.9-1-1.1.3-1.9 1.2-2.3 1.9-1.4-.7-2.9-.8-4.1-.8-1.5 0-2.8.3-4 .9-.5-.9-1.2-1.8-2.3-2.1-1-.2-2 .1-2.9 1-1 1-1.4 2.2-1 3.4.4 1.1 1.2 1.9 2 2.3-.2.5-.4 1-.6 1.6l-.2.2c-.3.7-.5 1.3-.8 1.9-.4 1-.9 1.9-.9 3.1 0 1.6.8 6.7 10.5 6.7 3.8 0 6.6-.7 8.5-2.2s2.2-3.4 2.2-4.3c.2-2.1-.2-2.9-1-4.5zm-2.7-7.6c.4-.1.9.1 1.5.6.6.6.8 1.2.6 1.8-.2.6-.7 1.1-1.2 1.3-.6-1.2-1.3-2-2.1-2.6.2-.4.6-1 1.2-1.1zM3.3 5.9c-.2-.6 0-1.2.6-1.8.5-.5 1.1-.7 1.5-.6.5.1 1.1.7 1.3 1.2-.9.7-1.6 1.5-2.2 2.6C4 7 3.4 6.5 3.3 5.9zm17.8 9.7c0 .7-.2 2-1.6 3.1-1.5 1.2-4.1 1.8-7.5 1.8-8.3 0-8.9-3.9-8.9-5.1 0-.8.3-1.5.7-2.4.3-.6.6-1.2.8-2.1l.1-.2c.5-1.5 2-6.2 7.3-6.2 1.2 0 2.5.2 3.7.9.1.1.5.3.5.3.9.7 1.7 1.7 2.4 3.2.6 1.3 1 2.2 1.4 2.9.8 1.6 1.1 2.1 1.1 3.8zM14.6 17c-.1.1-.6.4-1.2.3-.4-.1-.7-.3-.9-.8 0-.1-.1-.1-.1-.2.8-.1 1.3-.6 1.3-1.3s-.7 0-1.7 0c-.9 0-1.7-.7-1.7 0 0 .6.6 1.2 1.4 1.3l-.1.1c-.3.4-.5.7-.9.8-.5.1-1.1-.1-1.3-.3-.2-.2-.5-.1-.7.1s-.1.5.1.7c.1.1.8.5 1.6.5.2 0 .4 0 .5-.1.4-.1.8-.3 1.1-.7.4.4.9.6 1.2.7.8.2 1.7-.2 2-.5.2-.2.2-.5 0-.7-.1 0-.4-.1-.6.1z\" b-la10alflar></path></svg></span>"),
        ("Food & Drink", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" class b-la10alflar><path fill=\"currentColor\" d=\"M7.4 11.4c-.4 0-.8.4-.8.8V14c0 .4.4.8.8.8s.8-.4.6-.8v-1.8c0-.6-.2-.8-.6-.8zM4.6 10.4c-.4 0-.8.4-.8.8V15c0 .4.4.8.8.8s.8-.4.8-.8v-3.8c0-.6-.4-.8-.8-.8z\" b-la10alflar></path><path fill=\"currentColor\" d=\"M23 7.2c-.6-.6-1.6-.8-2.8-.6-.2 0-.4.2-.6.2V4.2c0-.6-.6-1.2-1.2-1.2h-17C.8 3 .2 3.6.2 4.2v7.4c0 5.4 3.2 9.6 8.4 9.6h2.2c4.2 0 7-2.6 8-6h.4c2.2-.4 4-2.6 4.4-4.8.4-1.4.2-2.4-.6-3.2zm-4.8-2.8v3H1.6v-3h16.6zM11 19.8H8.8c-5.2 0-7-4.4-7-8.2V8.8h16.6v2.8c-.2 4-2.4 8.2-7.4 8.2zm8.4-6.2c.2-.6.2-1.4.2-2V8.4c.4-.2.6-.4 1-.4.6-.2 1.2 0 1.4.4.4.4.6 1 .4 1.8-.2 1.4-1.6 3-3 3.4z\" b-la10alflar></path></svg></span>"),
        ("Activities", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" class b-la10alflar><path fill=\"currentColor\" d=\"m14.8 15.3 1.3-3.8c.1-.2 0-.5-.2-.6l-3.3-2.4c-.2-.1-.5-.1-.6 0l-3.3 2.4c-.2.1-.3.4-.2.6l1.3 3.8c.1.2.3.4.5.4h4c.2 0 .4-.2.5-.4z\" b-la10alflar></path><path fill=\"currentColor\" d=\"M12 1.9C6.4 1.9 1.9 6.4 1.9 12S6.4 22.1 12 22.1 22.1 17.6 22.1 12 17.6 1.9 12 1.9zM9.8 20.3c.1-.2.1-.4 0-.6l-1.4-2.3c-.1-.1-.2-.2-.4-.3l-2.5-.6c-.2-.1-.5.1-.6.2-.9-1.3-1.4-2.9-1.5-4.5.2 0 .4 0 .5-.2l1.7-2c.1 0 .2-.2.2-.3l-.3-2.6c0-.2-.1-.3-.3-.4C6.2 5.4 7.5 4.5 9 4c0 .1.2.3.3.3l2.5 1.1c.1.1.3.1.4 0l2.5-1.1.3-.3c1.5.6 2.7 1.5 3.7 2.7-.1.1-.2.2-.2.4l-.2 2.6c0 .2 0 .3.1.4l1.7 2c.1.1.3.2.4.2 0 1.6-.5 3.1-1.3 4.4-.1-.1-.2-.1-.4-.1l-2.5.6c-.1 0-.3.1-.4.3l-1.4 2.3c-.1.2-.1.3 0 .5-.8.2-1.6.4-2.5.4-.7-.1-1.5-.2-2.2-.4z\" b-la10alflar></path></svg></span>"),
        ("Travel & Places", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" class b-la10alflar><path fill=\"currentColor\" d=\"M21.5 11.5c0-.7-.1-1.4-.3-2l-1.5-4.3C19.2 3.9 18 3 16.6 3H7.3c-1.4 0-2.6.9-3.1 2.2L2.6 9.9c-.1.4-.2.7-.2 1.1v8.6c0 .6.5 1.1 1.1 1.1h1.1c.6 0 1.1-.5 1.1-1.1v-1.1h12.7v1.1c0 .6.5 1.1 1.1 1.1h1.1c.6 0 1.1-.5 1.1-1.1v-7.4l-.2-.7zM4.1 10.4l1.6-4.7c.2-.7.9-1.2 1.7-1.2h9.2c.7 0 1.4.5 1.6 1.2l1.5 4.3c.1.3.2.6.2.8H4c-.1-.1 0-.3.1-.4zm1.4 5.7c-.8 0-1.5-.7-1.5-1.5s.7-1.5 1.5-1.5 1.5.7 1.5 1.5c-.1.8-.7 1.5-1.5 1.5zm9.4-.6H9.3c-.5 0-1-.4-1-1 0-.5.4-1 1-1h5.6c.5 0 1 .4 1 1-.1.6-.5 1-1 1zm3.7.6c-.8 0-1.5-.7-1.5-1.5s.7-1.5 1.5-1.5 1.5.7 1.5 1.5-.7 1.5-1.5 1.5z\" b-la10alflar></path></svg></span>"),
        ("Objects", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" class b-la10alflar><path fill=\"currentColor\" d=\"M18.8 6.7c-.9-2.6-3.2-4.6-6-4.9h-1.6c-2.8.3-5.1 2.2-6 4.9-1 3 .1 6.2 2.7 8H8c.2.1.3.4.3.6v2c0 .8.6 1.4 1.4 1.4h4.6c.8 0 1.4-.6 1.4-1.4v-2c0-.2.1-.5.3-.6l.1-.1c2.5-1.8 3.6-5 2.7-7.9zm-3.5 6.9-.1.1c-.5.4-.9 1-.9 1.7v2s0 .1-.1.1H9.8s-.1 0-.1-.1v-2c0-.7-.3-1.3-.9-1.7l-.1-.1c-2-1.4-3-4-2.2-6.5.7-2.1 2.6-3.7 4.9-3.9H12.7c2.2.2 4.2 1.8 4.9 3.9.7 2.4-.2 5-2.3 6.5zM9.2 21.2c0 .6.5 1 1 1h3.7c.6 0 1-.5 1-1v-1H9.2v1z\" b-la10alflar></path><path fill=\"currentColor\" d=\"M13.6 10.5c-.4 0-.8.3-.8.8 0 .1 0 .2.1.3-.2.3-.5.5-.8.5s-.6-.2-.8-.5c0-.1.1-.2.1-.3 0-.4-.3-.8-.8-.8-.4 0-.8.3-.8.8 0 .4.3.7.7.8.3.4.7.7 1.1.8V15c0 .2.2.4.4.4s.4-.2.4-.4v-2.1c.4-.1.8-.4 1.1-.8.4 0 .8-.3.8-.8s-.3-.8-.7-.8z\" b-la10alflar></path></svg></span>"),
        ("Symbols", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" class b-la10alflar><path fill=\"currentColor\" d=\"M14.5 12.9V11h2.2l-.2-1.3h-2V7.3H13v2.5h-2V7.4H9.5v2.4H7.2l.2 1.2h2.1v1.9H7.3l.2 1.3h2v2.4H11v-2.4h2v2.4h1.5v-2.4h2.3l-.2-1.3h-2.1zM11 11h2v1.9h-2V11z\" b-la10alflar></path><path fill=\"currentColor\" d=\"M16.1 2.6H7.9C5 2.6 2.6 5 2.6 7.9V16c0 3 2.4 5.3 5.3 5.3H16c3 0 5.3-2.4 5.3-5.3V7.9c.1-2.9-2.3-5.3-5.2-5.3zm3.7 13.5c0 2.1-1.6 3.8-3.7 3.8H7.9c-2.1 0-3.8-1.7-3.8-3.8V7.9c0-2.1 1.7-3.8 3.8-3.8H16c2.1 0 3.8 1.7 3.8 3.8v8.2z\" b-la10alflar></path></svg></span>"),
        ("Flags", "<span class=\"tab-icon\" b-la10alflar><svg viewBox=\"0 0 24 24\" width=\"24\" height=\"24\" class b-la10alflar><path fill=\"currentColor\" d=\"M5.5 3.8v-.2c0-.3-.2-.5-.5-.5h-.5c-.3 0-.5.2-.5.5V21c0 .3.2.5.5.5H5c.3 0 .5-.2.5-.5v-6.2c5 1.8 9.3-2.7 14.5.6V4.1C14.9 1 10.3 5.6 5.5 3.8zm10.3 8.8c-1.4 0-2.8.3-4.1.6-1.2.3-2.4.5-3.5.5-.9 0-1.8-.2-2.6-.5V5.4c.8.2 1.5.3 2.3.3 1.5 0 2.9-.4 4.3-.7 1.3-.3 2.5-.6 3.8-.6.9 0 1.7.2 2.5.5V13c-.9-.2-1.8-.4-2.7-.4z\" b-la10alflar></path></svg></span>"),
    ];

    /// <summary>
    /// Sequence numbers are fixed per source location so the renderer can diff consistently; loop
    /// bodies reuse the same numbers on each pass.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column");
        // Because later attributes win, a caller's class replaces the default class set just
        // before, while the fixed max-height style below replaces any caller style.
        builder.AddMultipleAttributes(2, AdditionalAttributes);
        builder.AddAttribute(3, "style", "max-height:280px;");
        // Cancelling mousedown keeps a click in the picker from moving focus away from a field
        // that had it, so a cursor position stays available for insertion.
        builder.AddAttribute(4, "onmousedown", "event.preventDefault();");
        builder.AddAttribute(5, ScopeId);

        // The groups stay empty until loading has run after the first render, so the first pass
        // always shows the spinner.
        if (Emojis.Any())
        {
            BuildCategoryTabs(builder);
            builder.AddMarkupContent(36, "\r\n        ");
            BuildEmojiList(builder);
        }
        else
        {
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "text-center py-2");
            builder.AddAttribute(78, ScopeId);
            builder.OpenComponent<Spinner>(79);
            builder.AddComponentParameter(80, "Type", SpinnerType.BorderSM);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void BuildCategoryTabs(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "ul");
        builder.AddAttribute(7, "class", "nav nav-pills nav-fill");
        builder.AddAttribute(8, ScopeId);

        // The Recent tab only appears when storage held at least one item at load time.
        if (EmojisRecent.Any())
        {
            builder.OpenElement(9, "li");
            builder.AddAttribute(10, "class", "nav-item");
            builder.AddAttribute(11, ScopeId);
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "nav-link");
            // Targets "emoji_recent", the same key used as the Recent section id in
            // BuildEmojiList, so both pass through NormalizeKey the same way.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ScrollToEmojiAsync("emoji_recent")));
            builder.AddAttribute(15, "style", "cursor:pointer;");
            builder.AddAttribute(16, ScopeId);
            builder.AddMarkupContent(17, RecentIcon);
            builder.CloseElement();
            builder.CloseElement();
        }

        foreach (var emojiCat in Emojis)
        {
            builder.OpenElement(18, "li");
            builder.AddAttribute(19, "class", "nav-item");
            builder.AddAttribute(20, ScopeId);
            builder.OpenElement(21, "span");
            builder.AddAttribute(22, "class", "nav-link");
            // The lambda captures the loop variable; foreach gives each pass its own variable, so
            // each tab scrolls to its own group.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ScrollToEmojiAsync(emojiCat.Key)));
            builder.AddAttribute(24, "style", "cursor:pointer;");
            builder.AddAttribute(25, ScopeId);

            // A group whose key has no icon falls back to its key as plain text at sequence 35.
            var iconIndex = Array.FindIndex(CategoryIcons, c => emojiCat.Key.Equals(c.Category, StringComparison.InvariantCultureIgnoreCase));
            if (iconIndex >= 0)
            {
                // Example: "Food & Drink" sits at index 3, so its icon renders at sequence 29.
                builder.AddMarkupContent(26 + iconIndex, CategoryIcons[iconIndex].Icon);
            }
            else
            {
                builder.AddContent(35, emojiCat.Key);
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void BuildEmojiList(RenderTreeBuilder builder)
    {
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "flex-grow-1 scroll-style parent");
        // A tabindex of 0 makes the scroll container focusable in the browser.
        builder.AddAttribute(39, "tabindex", "0");
        builder.AddAttribute(40, "style", "overflow-x:hidden; overflow-y:auto;");
        builder.AddAttribute(41, ScopeId);

        if (EmojisRecent.Any())
        {
            builder.OpenElement(42, "div");
            // The id becomes "emoji_recent-" followed by the instance id, matching what the Recent
            // tab scrolls to.
            builder.AddAttribute(43, "id", NormalizeKey("emoji_recent"));
            builder.AddAttribute(44, "class", "mb-2");
            builder.AddAttribute(45, ScopeId);
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "pt-2 small");
            builder.AddAttribute(48, ScopeId);
            builder.AddContent(49, EmojiPickerResx.Recent);
            builder.CloseElement();
            builder.AddMarkupContent(50, "\r\n                    ");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "d-flex flex-wrap");
            builder.AddAttribute(53, ScopeId);
            foreach (var emoji in EmojisRecent)
            {
                builder.OpenElement(54, "span");
                builder.AddAttribute(55, "class", "emoji");
                // Clicking a recent item goes down the same path as clicking it in its category,
                // so its count and timestamp are updated again.
                builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEmojiClickAsync(emoji)));
                builder.AddAttribute(57, ScopeId);
                builder.AddContent(58, emoji.Emoji);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        foreach (var group in Emojis)
        {
            builder.OpenElement(59, "div");
            // Example: the key "Smileys & Emotion" yields the id "Smileys___Emotion-" plus the
            // instance id.
            builder.AddAttribute(60, "id", NormalizeKey(group.Key));
            builder.AddAttribute(61, "class", "mb-2");
            builder.AddAttribute(62, ScopeId);
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "pt-2 small");
            builder.AddAttribute(65, ScopeId);
            // The group key is used as the resource name; ResourceManager returns null for an
            // unknown name, which leaves the header empty.
            builder.AddContent(66, EmojiPickerResx.ResourceManager.GetString(group.Key));
            builder.CloseElement();
            builder.AddMarkupContent(67, "\r\n                    ");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "d-flex flex-wrap");
            builder.AddAttribute(70, ScopeId);
            foreach (var emoji in group)
            {
                builder.OpenElement(71, "span");
                builder.AddAttribute(72, "class", "emoji");
                builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEmojiClickAsync(emoji)));
                builder.AddAttribute(74, ScopeId);
                builder.AddContent(75, emoji.Emoji);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Loading runs only once, after the first render, where the storage calls can be made. It runs
    /// on a pool thread, so the re-render is marshalled back through InvokeAsync.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await Task.Run(async () =>
            {
                await LoadEmojisAsync();
                await InvokeAsync(StateHasChanged);
            });
        }
    }

    /// <summary>
    /// Scroll requests use the same normalization as the rendered section ids, so passing a raw
    /// category key is enough.
    /// </summary>
    private async Task ScrollToEmojiAsync(string id)
    {
        var normalizedId = NormalizeKey(id);
        await EmojiPickerInterop.ScrollToEmojiAsync(normalizedId);
    }

    /// <summary>
    /// Each space and each ampersand becomes one underscore, then "-" and the instance id follow.
    /// Example: "Travel &amp; Places" gives "Travel___Places-" plus the id, three underscores
    /// because space, ampersand and space are each replaced.
    /// </summary>
    private string NormalizeKey(string key)
    {
        return key.Replace(" ", "_").Replace("&", "_") + "-" + _UniqueId;
    }

    /// <summary>
    /// The host callback runs first and is awaited; if it throws, the recent list is not updated
    /// for that click.
    /// </summary>
    private async Task OnEmojiClickAsync(EmojiItem emoji)
    {
        await OnSelected.InvokeAsync(emoji.Emoji);
        await SaveEmojiToRecentAsync(emoji);
    }

    /// <summary>
    /// The recent list's item of the clicked emoji (else the clicked item) is changed: its count goes
    /// up by one and its last-use time is set to now in UTC. Remove then Add keeps the list from
    /// gaining a second entry for an item it already holds. Sorting is by count descending, then by
    /// latest use, and only the first 40 are kept. Example: with A at 3 uses and B at 1, clicking B
    /// twice gives B 3 uses and a later time, so B moves ahead of A.
    /// </summary>
    private async Task SaveEmojiToRecentAsync(EmojiItem emoji)
    {
        emoji = EmojisRecentToSave.FirstOrDefault(emoji.Equals) ?? emoji;
        emoji.UseCount += 1;
        emoji.LastUse = DateTime.UtcNow;
        EmojisRecentToSave.Remove(emoji);
        EmojisRecentToSave.Add(emoji);
        EmojisRecentToSave = EmojisRecentToSave
            .Distinct()
            .OrderByDescending(d => d.UseCount)
            .ThenByDescending(d => d.LastUse)
            .Take(40)
            .ToList();

        // The whole trimmed list overwrites the stored value on every click.
        await LocalStorage.SetItemAsync("emoji-picker-recent", EmojisRecentToSave);
    }

    /// <summary>
    /// Reads the stored recent list, treating a missing value as empty, and copies it into a
    /// separate list so that saving never reorders the displayed Recent row.
    /// </summary>
    private async Task LoadEmojisAsync()
    {
        try
        {
            var emojisRecent = await LocalStorage.GetItemAsync<List<EmojiItem>>("emoji-picker-recent");
            EmojisRecent = emojisRecent ?? [];
            EmojisRecentToSave = [.. EmojisRecent];
        }
        catch
        {
            // Any failure during loading, such as stored data that no longer reads back as a list
            // of items, clears the stored key. The next click then writes a new list from the
            // working copy.
            await LocalStorage.RemoveItemAsync("emoji-picker-recent");
        }

        // The groups are assigned only when empty, so a later call keeps groups that are
        // already set.
        if (Emojis == null || !Emojis.Any())
        {
            Emojis = EmojiHelpers.EmojisGrouped;
        }
    }

    /// <summary>
    /// Public entry point for the host, reached through a component reference. It passes the CSS
    /// selector and the text straight to the interop service.
    /// </summary>
    public async Task InsertTextAtCursorAsync(string selector, string text)
    {
        await EmojiPickerInterop.InsertTextAtCursorAsync(selector, text);
    }
    #endregion
}
