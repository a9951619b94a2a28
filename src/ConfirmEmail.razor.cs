/*
 * Code-behind holding three injected services and a Result parameter for the email confirmation
 * view. No logic is defined here.
 */
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;

namespace ELDELIA.Blazor.Components
{
    public partial class ConfirmEmail
    {
        #region INJECTS

        [Inject]
        private HelperService HelperService { get; set; }

        [Inject]
        private IdentityService IdentityService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        #endregion INJECTS

        #region PARAMETERS

        /// <summary>
        /// Supplied by the parent component.
        /// </summary>
        [Parameter]
        public IdentityResultModel Result { get; set; }

        #endregion PARAMETERS
    }
}
