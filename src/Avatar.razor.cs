/*
 * Renders an avatar: an outer container holding a styled, clickable inner box with optional child
 * content, plus a status dot when BadgeColor is set. All sizing comes from Size, which is 62 when
 * unset. Styles builds the inline CSS for the inner box from it, and StatusSize, StatusBottom and
 * StatusRight derive the dot's size and offsets from the same value. The box and the dot share the
 * OnClick callback, so a click on either raises the same event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ELDELIA.Blazor.Components;

public class Avatar : ComponentBase
{
    /// <summary>
    /// Pixel edge length used whenever Size is null; it also sets the scale of the status dot.
    /// </summary>
    private const int DEFAULT_SIZE = 62;
    /// <summary>
    /// Floor in pixels for the status dot. StatusSize never returns less than this, and
    /// StatusBottom uses it to pick the offset for small dots.
    /// </summary>
    private const int MIN_STATUS_SIZE = 13;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "avatar-container");
        __builder.AddAttribute(2, "b-k5gc45zr4v");

        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "avatar " + CssClass);
        __builder.AddAttribute(5, "style", Styles);
        // Attributes passed to the component without a matching parameter are spread here, on the
        // inner box rather than the outer container.
        __builder.AddMultipleAttributes(6, AdditionalAttributes);
        __builder.AddAttribute(7, "onclick", OnClick);
        __builder.AddAttribute(8, "b-k5gc45zr4v");
        {
            if (ChildContent != null)
            {
                __builder.OpenElement(9, "div");
                __builder.AddAttribute(10, "class", "content");
                __builder.AddAttribute(11, "b-k5gc45zr4v");

                __builder.AddContent(12, ChildContent);

                __builder.CloseElement();
            }
        }
        __builder.CloseElement();

        // The dot is emitted only for a non-blank BadgeColor; null, empty or whitespace leaves it
        // out entirely.
        if (!string.IsNullOrWhiteSpace(BadgeColor))
        {
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "status");
            __builder.AddAttribute(15, "style", StatusStyles);
            __builder.AddAttribute(16, "onclick", OnClick);
            __builder.AddAttribute(17, "b-k5gc45zr4v");

            __builder.CloseElement();
        }

        __builder.CloseElement();
    }

    #region Parameter
    [Parameter] public EventCallback OnClick { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> AdditionalAttributes { get; set; } = default!;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Parameter] public int? Size { get; set; }

    /// <summary>
    /// If not set default shadow will be used
    /// </summary>
    [Parameter] public string? ShadowColor { get; set; }
    /// <summary>
    /// If not set default background will be used
    /// </summary>
    [Parameter] public string? Background { get; set; }
    /// <summary>
    /// If not default set default color will be used
    /// </summary>
    [Parameter] public string? Color { get; set; }
    [Parameter] public string? BadgeColor { get; set; }

    [Parameter] public string? Cursor { get; set; }

    [Parameter] public string? BorderColor { get; set; }

    [Parameter] public string CssClass { get; set; } = string.Empty;
    #endregion

    #region Styles

    private string Styles
    {
        get
        {
            // Example with Size = 40 and no colors set: "width:40px; height:40px; font-size:20px;
            // ... border:solid 2px white;". The font size uses integer division, so Size 63 gives
            // 31px.
            int size = Size ?? DEFAULT_SIZE;

            string stWidth = "width:" + size + "px;";
            string stheight = "height:" + size + "px;";
            string stFont = "font-size:" + (size / 2) + "px;";

            string stShadow = string.Empty;
            if (!string.IsNullOrWhiteSpace(ShadowColor))
                stShadow = $"box-shadow: {ShadowColor} 0px 0px 0.1em, {ShadowColor} 0px 0px 0.1em;";

            string stBackground = string.Empty;
            if (!string.IsNullOrWhiteSpace(Background))
                stBackground = "background:" + Background + ";";

            string stColor = string.Empty;
            if (!string.IsNullOrWhiteSpace(Color))
                stColor = "color:" + Color + ";";

            string stCursor = string.Empty;
            if (!string.IsNullOrWhiteSpace(Cursor))
                stCursor = "cursor:" + Cursor + ";";

            string stBorder = string.Empty;
            // Unlike the other optional values, the border is always emitted. A null BorderColor
            // falls back to white, while an empty or whitespace string is used as given.
            string border = BorderColor ?? "white";
            stBorder = "border:solid 2px " + border + ";";

            // Blank parts leave runs of spaces between declarations. Trim only clears the ends,
            // and the browser ignores the inner spaces.
            return $"{stWidth} {stheight} {stFont} {stShadow} {stBackground} {stColor} {stCursor} {stBorder}".Trim();
        }
    }

    private string StatusStyles
    {
        get
        {
            var size = Size ?? DEFAULT_SIZE;

            string stWidth = "width:" + StatusSize + "px;";
            string stheight = "height:" + StatusSize + "px;";
            string stBottom = "bottom:" + StatusBottom + "%;";
            string stRight = "right:" + StatusRight + "%;";

            string stBackground = string.Empty;
            if (!string.IsNullOrWhiteSpace(BadgeColor))
                stBackground = "background:" + BadgeColor + ";";

            string stCursor = string.Empty;
            if (!string.IsNullOrWhiteSpace(Cursor))
                stCursor = "cursor:" + Cursor + ";";


            return $"{stWidth} {stheight} {stBottom} {stRight} {stBackground} {stCursor}".Trim();
        }
    }

    private int StatusSize
    {
        get
        {
            // Base dot size for a 100px avatar, scaled linearly and truncated. Size 100 gives 19
            // and Size 80 gives 15 (from 15.2). The default 62 gives 11 (from 11.78), which is
            // then raised to the 13px floor.
            int statusSize = 19;

            double scale = (Size ?? DEFAULT_SIZE) / 100.0;
            statusSize = (int)(statusSize * scale);

            if (statusSize < MIN_STATUS_SIZE)
                statusSize = MIN_STATUS_SIZE;

            return statusSize;
        }
    }

    private int StatusRight
    {
        get
        {
            // The right offset is 6% in both cases; only the bottom offset changes with the dot
            // size.
            int right = 6;

            if (StatusSize <= MIN_STATUS_SIZE)
                right = 6;

            return right;
        }
    }

    private int StatusBottom
    {
        get
        {
            // Dots at the 13px floor sit 3% from the bottom instead of 6%. With the truncating
            // scale this holds for Size up to 73 (19*0.73 = 13.87 → 13); Size 74 gives 14 and the
            // 6% offset.
            int bottom = 6;

            if (StatusSize <= MIN_STATUS_SIZE)
                bottom = 3;


            return bottom;
        }
    }
    #endregion
}
