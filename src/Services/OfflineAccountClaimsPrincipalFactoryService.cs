/*
 * Builds the client's ClaimsPrincipal and mirrors it in browser local storage. When the base
 * factory returns an authenticated user, its claims are saved under one key; when it does not, the
 * saved claims are used to rebuild a user instead. A signed-in identity therefore outlives an
 * unauthenticated remote result until RemoveLocalUserAsync clears the key, which
 * IdentityService.SignOutAsync does before logging out.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication.Internal;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.Extensions.DependencyInjection;

namespace ELDELIA.Blazor.Components.Services
{
    /// <summary>
    /// Saves local account info on get CreateUserAsync on Online
    /// Load local account info on get CreateUserAsync on Offline
    /// </summary>
    public class OfflineAccountClaimsPrincipalFactoryService(IServiceProvider services, IAccessTokenProviderAccessor accessor) : AccountClaimsPrincipalFactory<RemoteUserAccount>(accessor)
    {
        /// <summary>
        /// The single local storage key shared by save, load and remove.
        /// </summary>
        private const string strUserAccount = "userAccount";

        private readonly IServiceProvider _Services = services;

        public override async ValueTask<ClaimsPrincipal> CreateUserAsync(RemoteUserAccount account, RemoteAuthenticationUserOptions options)
        {
            var user = await base.CreateUserAsync(account, options);
            // Every authenticated result overwrites the stored claims, so the copy follows the
            // latest sign-in.
            if (user.Identity?.IsAuthenticated == true)
            {
                // Save local User here
                await SaveLocalUserAsync(user);
            }
            else
            {
                // Load local User here
                user = await LoadLocalUserAsync(options);
            }

            return user;
        }

        public async Task SaveLocalUserAsync(ClaimsPrincipal user)
        {
            // Resolved on each call; GetRequiredService throws if local storage is not registered.
            var service = _Services.GetRequiredService<ILocalStorageService>();

            // user != null: save to Local User Account
            // otherwise: clear Local User Account
            if (user is not null)
            {
                // Only type and value are stored, so issuer and other claim details are lost when
                // the user is reloaded.
                var datas = user.Claims.Select(c => new ClaimData
                {
                    Type = c.Type,
                    Value = c.Value
                }).ToArray();

                await service.SetItemAsync(strUserAccount, datas);
            }
            else
            {
                await RemoveLocalUserAsync();
            }
        }

        public async Task<ClaimsPrincipal> LoadLocalUserAsync(RemoteAuthenticationUserOptions? options = null)
        {
            var service = _Services.GetRequiredService<ILocalStorageService>();
            var datas = await service.GetItemAsync<ClaimData[]>(strUserAccount);
            // The rebuilt identity gets the authentication type appAuth, which makes
            // IsAuthenticated true. With nothing stored, an identity without a type is returned
            // and the user is anonymous. Name and role claim types follow the options when given,
            // otherwise the ClaimsIdentity defaults.
            return datas is not null
                ? new ClaimsPrincipal(new ClaimsIdentity(datas.Select(c => new Claim(c.Type, c.Value)), "appAuth", options?.NameClaim ?? ClaimsIdentity.DefaultNameClaimType, options?.RoleClaim ?? ClaimsIdentity.DefaultRoleClaimType))
                : new ClaimsPrincipal(new ClaimsIdentity());
        }

        public async Task RemoveLocalUserAsync()
        {
            var service = _Services.GetRequiredService<ILocalStorageService>();
            await service.RemoveItemAsync(strUserAccount);
        }
    }
}
