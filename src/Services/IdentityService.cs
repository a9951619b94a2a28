/*
 * Wraps the server's Identity endpoints for the client. Each account method sends JSON through the
 * inherited Http client to a relative request URI that callers can override, and returns a
 * SignInResultModel, an IdentityResultModel or a token string. Token sign-in, sign-out and
 * redirects move the browser through NavigationManager instead. Every redirect target comes from
 * GetReturnUrl, which reads returnUrl from the query through HelperService and keeps defaultUrl
 * when that value leaves the app's origin. SignOutAsync clears the stored offline claims before
 * logging out, and GetUserId converts the NameIdentifier claim to the caller's key type.
 */
using ELDELIA.Blazor.Components.Models;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Web;

namespace ELDELIA.Blazor.Components.Services
{
    public class IdentityService : APIService
    {
        /// <summary>
        /// Used only to resolve the offline claims factory when SignOutAsync runs; GetService
        /// returns null if it is not registered, and the cleanup is then skipped.
        /// </summary>
        private readonly IServiceProvider _ServiceProvider;
        /// <summary>
        /// Supplies the returnUrl query parameter for GetReturnUrl.
        /// </summary>
        private readonly HelperService _HelperService;

        public IdentityService(HttpClient http
            , IHttpClientFactory httpClientFactory
            , Microsoft.AspNetCore.Components.NavigationManager navigationManager
            , IServiceProvider serviceProvider
            , HelperService helperService
            ) : base(http, httpClientFactory, navigationManager)
        {
            _ServiceProvider = serviceProvider;
            _HelperService = helperService;
        }

        #region Authentication

        /// <summary>
        /// Generate user token in which can use for SignInToken
        /// </summary>
        public async Task<(SignInResultModel result, string token)> GenerateUserTokenAsync(SignInModel model, string requestUri = "Identity/GenerateUserToken")
        {
            // The status code decides how the body is parsed: a success body is the raw token
            // text, not JSON, so it is read as a string and paired with a locally built
            // all-success result.
            var response = await Http.PostAsJsonAsync(requestUri, model);
            if (response.IsSuccessStatusCode)
            {
                var result = new SignInResultModel
                {
                    Succeeded = true,
                    IsLockedOut = false,
                    IsNotAllowed = false,
                    RequiresTwoFactor = false,
                };
                var token = await response.Content.ReadAsStringAsync();
                return (result, token);
            }
            else
            {
                // On failure the body is read as a SignInResultModel. A JSON null falls back to a
                // plain failure, and the token is null, so callers must check result.Succeeded
                // before passing the token to SignInTokenAsync.
                var errResult = await response.Content.ReadFromJsonAsync<SignInResultModel>() ?? new SignInResultModel { Succeeded = false };
                return (errResult, null);
            }
        }

        /// <summary>
        /// Sign in by local account
        /// </summary>
        public async Task<SignInResultModel> SignInAsync(SignInModel model, string requestUri = "Identity/SignIn")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            // The status code is not checked here: success and failure both arrive as a
            // SignInResultModel body, and only a body that deserializes to null throws
            // ApplicationException. The same pattern holds for SignUpAsync,
            // ForgotPasswordResetAsync, ConfirmEmailAsync and the account-manager calls below that
            // return IdentityResultModel.
            var signInResult = await response.Content.ReadFromJsonAsync<SignInResultModel>();
            if (signInResult is null)
                throw new ApplicationException("Unknown error while sign in");

            return signInResult;
        }

        /// <summary>
        /// Sign in by special token
        /// </summary>
        /// <param name="token"></param>
        /// <param name="rememberMe">remember account</param>
        /// <param name="defaultUrl">Redirect to url	(or url query of returnUrl if exists)</param>
        public async Task SignInTokenAsync(string token, bool rememberMe, string defaultUrl, string requestUri = "Identity/SignInToken?t={0}&rememberMe={1}&returnUrl={2}")
        {
            // The return URL is taken from the current page's query and checked against this app's
            // origin, so only a local address or defaultUrl is passed on.
            var returnUrl = GetReturnUrl(defaultUrl);
            // The token and the return URL are escaped because they become query values;
            // rememberMe is formatted by bool.ToString as True or False. For example, a returnUrl
            // of /orders?id=5 is sent as %2Forders%3Fid%3D5.
            var url = string.Format(requestUri, Uri.EscapeDataString(token), rememberMe, Uri.EscapeDataString(returnUrl));
            // forceLoad makes the browser request the endpoint as a full page load rather than a
            // client-side route, and the method returns without any result from it.
            NavigationManager.NavigateTo(url, forceLoad: true);
            // Only keeps the method awaitable; nothing here runs asynchronously.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Sign up new account
        /// </summary>
        public async Task<IdentityResultModel> SignUpAsync(SignUpModel model, string requestUri = "Identity/SignUp")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while sign up");

            return result;
        }

        /// <summary>
        /// Sign up and sign in new account within 1 time
        /// </summary>
        public async Task<(IdentityResultModel result, string token)> SignUpOneClickAsync(SignUpOneClickModel model, string requestUri = "Identity/SignUpOneClick")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            if (response.IsSuccessStatusCode)
            {
                // Same split as GenerateUserTokenAsync: a success body is the token text, ready
                // for SignInTokenAsync.
                var result = new IdentityResultModel() { Succeeded = true };
                var token = await response.Content.ReadAsStringAsync();
                return (result, token);
            }
            else
            {
                // Unlike GenerateUserTokenAsync, a null error body throws here instead of
                // producing a default failure.
                var errResult = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
                if (errResult is null)
                    throw new ApplicationException("Unknown error while sign up");
                return (errResult, null);
            }
        }

        /// <summary>
        /// Send email Reset code to email
        /// </summary>
        public async Task ForgotPasswordAsync(ForgotPasswordModel model, string requestUri = "Identity/Forgot")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            // Nothing is read from the body; a non-success status throws HttpRequestException,
            // which is the caller's only failure signal.
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Reset password with ResetCode from email
        /// </summary>
        public async Task<IdentityResultModel> ForgotPasswordResetAsync(ForgotPasswordResetModel model, string requestUri = "Identity/ForgotReset")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while reset password");

            return result;
        }

        /// <summary>
        /// Confirm new email on change Email
        /// </summary>
        public async Task<IdentityResultModel> ConfirmEmailAsync(ConfirmEmailModel model, string requestUri = "Identity/ConfirmEmail")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while confirm email");

            return result;
        }

        #endregion Authentication

        #region AccountManager

        /// <summary>
        /// Change Email
        /// </summary>
        public async Task<IdentityResultModel> ChangeEmailAsync(EmailModel model, string requestUri = "Identity/ChangeEmail")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while change email");

            return result;
        }

        /// <summary>
        /// Send telephone verify code
        /// </summary>
        public async Task<IdentityResultModel> GeneratePhoneNumberTokenAsync(string phoneNumber, string requestUri = "Identity/GeneratePhoneNumberToken?phoneNumber={0}")
        {
            // Whitespace-only input is rejected as well, and it is reported as
            // ArgumentNullException rather than ArgumentException.
            if (string.IsNullOrWhiteSpace(phoneNumber))
                throw new ArgumentNullException(nameof(phoneNumber));

            // The number is escaped into the query string, so +1 555 becomes %2B1%20555 and the
            // plus sign is not decoded as a space.
            var url = string.Format(requestUri, Uri.EscapeDataString(phoneNumber));
            var response = await Http.GetAsync(url);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while generate phone number token");

            return result;
        }

        /// <summary>
        /// Change user phone number
        /// </summary>
        public async Task<IdentityResultModel> ChangePhoneNumberAsync(PhoneModel model, string requestUri = "Identity/ChangePhoneNumber")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while change phone number");

            return result;
        }

        /// <summary>
        /// Change username
        /// </summary>
        public async Task<IdentityResultModel> ChangeUsernameAsync(ChangeUsernameModel model, string requestUri = "Identity/ChangeUsername")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while change username");

            return result;
        }

        /// <summary>
        /// Change user password
        /// </summary>
        public async Task<IdentityResultModel> ChangePasswordAsync(ChangePasswordModel model, string requestUri = "Identity/ChangePassword")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while change password");

            return result;
        }

        /// <summary>
        /// Delete user account
        /// </summary>
        public async Task<IdentityResultModel> DeleteAccountAsync(DeleteAccountModel model, string requestUri = "Identity/DeleteAccount")
        {
            var response = await Http.PostAsJsonAsync(requestUri, model);
            var result = await response.Content.ReadFromJsonAsync<IdentityResultModel>();
            if (result is null)
                throw new ApplicationException("Unknown error while delete account");

            return result;
        }

        public async Task RestoreAccountAsync(string requestUri = "Identity/RestoreAccount")
        {
            // Posts with no content and only checks the status; a non-success response throws
            // HttpRequestException.
            var response = await Http.PostAsync(requestUri, null);
            response.EnsureSuccessStatusCode();
        }
        #endregion AccountManager

        #region Utils

        /// <summary>
        /// Sign out
        /// </summary>
        /// <remarks>
        /// We need to clean up Offline local user account here to sync with sign out action
        /// </remarks>
        /// <param name="uri">The logout server page to navigate to</param>
        [Obsolete]
        public async Task SignOutAsync(string uri = "authentication/logout")
        {
            // The stored claims must be removed first. When the user is not authenticated, the
            // offline factory rebuilds the user from local storage, so after logout it would
            // otherwise restore the signed-out account.
            var service = _ServiceProvider.GetService<OfflineAccountClaimsPrincipalFactoryService>();
            if (service is not null)
                await service.RemoveLocalUserAsync();

            // Call logout authentication page
            NavigationManager.NavigateToLogout(uri);
        }

        /// <summary>
        /// Get the returnUrl in current querystring or the defaultUrl if it is missing or points outside this app
        /// </summary>
        /// <param name="defaultUrl">Used when no returnUrl is given</param>
        public string GetReturnUrl(string defaultUrl)
        {
            // Null is rejected so that the fallback and the comparison below always have a value;
            // an empty string still passes.
            if (defaultUrl is null)
                throw new ArgumentNullException(nameof(defaultUrl));
            // defaultUrl is passed as the second argument to GetQueryParam and is also the value
            // the comparison below leaves unchecked.
            var returnUrl = _HelperService.GetQueryParam("returnUrl", defaultUrl);
            // Only a value that differs from defaultUrl is validated, so defaultUrl is returned as
            // given. A returnUrl on another host, or one that cannot be resolved, is replaced by
            // defaultUrl.
            if (returnUrl != defaultUrl && !IsLocalUrl(returnUrl))
                return defaultUrl;
            return returnUrl;
        }

        /// <summary>
        /// Returns true only when the URL, resolved against the app's base address, has the same
        /// scheme, host and port as that base. A relative /orders resolves onto the base and
        /// passes; an absolute URL on another host, or on the same host with another scheme, fails.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            if (url is null)
                return false;
            // If the base address cannot be parsed, no URL counts as local, so GetReturnUrl falls
            // back to defaultUrl.
            if (!Uri.TryCreate(NavigationManager.BaseUri, UriKind.Absolute, out var baseUri))
                return false;
            Uri target;
            try
            {
                // Relative paths are combined with the base address; malformed input throws
                // UriFormatException, which is treated as not local.
                target = NavigationManager.ToAbsoluteUri(url);
            }
            catch (UriFormatException)
            {
                return false;
            }
            // SchemeAndServer covers the scheme, host and port, so path and query are ignored and
            // case differences in scheme and host do not matter.
            return Uri.Compare(target, baseUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Get the return url from query string and then redirect to it
        /// </summary>
        /// <param name="defaultUrl">Used when no returnUrl is given</param>
        public void RedirectAfterSignIn(string defaultUrl, bool forceLoad = true)
        {
            // Navigates with a full reload by default, unlike RedirectIfAuthenticated, which stays
            // in the client router.
            var returnUrl = GetReturnUrl(defaultUrl);
            NavigationManager.NavigateTo(returnUrl, forceLoad);
        }

        /// <summary>
        /// Check if user is authenticated then redirect
        /// </summary>
        public void RedirectIfAuthenticated(ClaimsPrincipal user, string defaultUrl)
        {
            // A null user or identity counts as not authenticated, and no navigation happens.
            var isAuthenticated = user?.Identity?.IsAuthenticated == true;
            if (isAuthenticated)
            {
                var returnUrl = GetReturnUrl(defaultUrl);
                // A client-side navigation that adds a history entry; the target is the same
                // checked returnUrl or defaultUrl.
                NavigationManager.NavigateTo(returnUrl, forceLoad: false, replace: false);
            }
        }

        /// <summary>
        /// Get UserId from Claims
        /// </summary>
        public T GetUserId<T>(ClaimsPrincipal user) where T : IComparable<T>
        {
            // Starts as default(T), which is 0 for numbers, Guid.Empty or null for string. It
            // stays so for anonymous users, a missing or blank NameIdentifier claim, or a value
            // that fails to convert.
            var userId = default(T);
            if (user?.Identity?.IsAuthenticated == true)
            {
                var stringId = user.FindFirst(ClaimTypes.NameIdentifier)?.Value;
                if (!string.IsNullOrWhiteSpace(stringId))
                {
                    try
                    {
                        // Guid is handled separately because Convert.ChangeType works only with
                        // IConvertible types, and Guid is not one. With T as int, a claim of 42
                        // yields 42, while a claim of abc throws FormatException, which the catch
                        // turns back into default.
                        userId = typeof(T) == typeof(Guid) ? (T)(object)Guid.Parse(stringId) : (T)Convert.ChangeType(stringId, typeof(T));
                    }
                    catch
                    {
                        userId = default;
                    }
                }
            }
            return userId;
        }

        #endregion Utils
    }
}
