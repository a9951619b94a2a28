using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ELDELIA.Blazor.Components.Resources;

namespace ELDELIA.Blazor.Components
{
    /// <summary>
    /// Represents a Blazor component that displays an error page for unknown errors.
    /// This component is used to show user-friendly error information and provide navigation options.
    /// </summary>
    public class ErrorUnknown : ComponentBase
    {
        /// <summary>
        /// Gets or sets the NavigationManager service used for navigation within the application.
        /// This service is injected by the Blazor framework.
        /// </summary>
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Gets or sets a value indicating whether to force a full page reload when navigating.
        /// Default value is true.
        /// </summary>
        [Parameter] public bool ForceLoad { get; set; } = true;

        /// <summary>
        /// Gets or sets the URL to navigate to.
        /// Default value is "/" which represents the home page.
        /// </summary>
        [Parameter] public string Url { get; set; } = "/";

        /// <summary>
        /// Renders the error icon, the title and either a navigation button or a link.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"text-danger\" style=\"font-size:50px;\"><i class=\"bi bi-emoji-frown\"></i></div>\r\n\r\n");

            builder.OpenElement(1, "h3");
            builder.AddAttribute(2, "class", "text-danger");
            builder.AddContent(3, ErrorUnknownResx.Title);
            builder.CloseElement();

            builder.AddMarkupContent(4, "\r\n\r\n");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mt-4");
            if (ForceLoad)
            {
                builder.OpenElement(7, "button");
                builder.AddAttribute(8, "type", "button");
                builder.AddAttribute(9, "class", "btn btn-sm btn-dark");
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNavigateClick));
                builder.AddContent(11, ErrorUnknownResx.GoToHomePage);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(12, "a");
                builder.AddAttribute(13, "class", "btn btn-sm btn-dark");
                builder.AddAttribute(14, "href", (MarkupString)Url);
                builder.AddContent(15, ErrorUnknownResx.GoToHomePage);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Handles the navigation action by calling the NavigationManager's NavigateTo method.
        /// This method is called when the user clicks the navigation button.
        /// </summary>
        private void OnNavigateClick()
        {
            NavigationManager.NavigateTo(Url, ForceLoad);
        }
    }
}
