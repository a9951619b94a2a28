/*
 * Settings for a confirmation modal. Title and text start empty, button labels default to the Yes
 * and No resource strings, and each button has its own CSS classes.
 */
using ELDELIA.Blazor.Components.Resources;
using Microsoft.AspNetCore.Components;

namespace ELDELIA.Blazor.Components
{
    public class ModalConfirmSyncOptions
    {
        public string Title { get; set; } = string.Empty;

        public string Text { get; set; } = string.Empty;

        public string YesText { get; set; } = ModalConfirmResx.Yes;

        public string YesCssClass { get; set; } = "btn btn-primary";

        public string NoText { get; set; } = ModalConfirmResx.No;

        public string NoCssClass { get; set; } = "btn btn-dark";
    }
}
