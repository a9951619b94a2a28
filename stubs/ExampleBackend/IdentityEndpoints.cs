// Stand-in for the server that the library's users run: the Identity/* endpoints that IdentityService calls.
using System.Security.Claims;
using ELDELIA.Blazor.Components.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;

namespace ExampleBackend;

public static class IdentityEndpoints
{
    private const int MinPasswordLength = 6;

    public static void MapIdentityEndpoints(this WebApplication app)
    {
        var identity = app.MapGroup("/Identity");

        identity.MapPost("/SignIn", async (SignInModel model, Users users, HttpContext http) =>
        {
            var (result, user) = Check(model, users);
            if (user is not null)
                await SignInCookieAsync(http, user, model.RememberMe);
            return result;
        });

        identity.MapPost("/GenerateUserToken", (SignInModel model, Users users) =>
        {
            var (result, user) = Check(model, users);
            return user is null ? Results.BadRequest(result) : Results.Text(SignInToken(users, user));
        });

        identity.MapGet("/SignInToken", async (string t, bool rememberMe, string? returnUrl, Users users, HttpContext http) =>
        {
            var user = users.UseToken(t, "signin");
            if (user is null)
                return Results.BadRequest();
            await SignInCookieAsync(http, user, rememberMe);
            return Results.LocalRedirect(IsLocal(returnUrl) ? returnUrl! : "~/");
        });

        identity.MapPost("/SignUp", (SignUpModel model, Users users) =>
        {
            var errors = AccountErrors(users, model.Username, model.Email, 0);
            errors.AddRange(PasswordErrors(model.Password));
            if (!model.Terms)
                errors.Add(Error("Terms", "Les conditions d'utilisation doivent être acceptées."));
            if (errors.Count > 0)
                return Failed(errors);
            var user = users.Add(string.IsNullOrWhiteSpace(model.Username) ? model.Email : model.Username, model.Email, model.Password);
            users.CreateToken(user, "confirm-email:" + user.Email, "confirm your e-mail: /confirm-email?email=" + Uri.EscapeDataString(user.Email) + "&token={0}");
            return Succeeded();
        });

        identity.MapPost("/SignUpOneClick", (SignUpOneClickModel model, Users users) =>
        {
            if (!model.Terms)
                return Results.BadRequest(Failed([Error("Terms", "Les conditions d'utilisation doivent être acceptées.")]));
            var number = 1;
            while (users.UsernameTaken("user" + number))
                number++;
            var user = users.Add("user" + number, string.Empty, null);
            return Results.Text(SignInToken(users, user));
        });

        identity.MapPost("/Forgot", (ForgotPasswordModel model, Users users) =>
        {
            var user = users.Find(model.Email);
            if (user is not null && user.Email.Length > 0)
                users.CreateToken(user, "reset", "reset your password: /forgot-reset?email=" + Uri.EscapeDataString(user.Email) + "&token={0}");
            return Results.Ok();
        });

        identity.MapPost("/ForgotReset", (ForgotPasswordResetModel model, Users users) =>
        {
            var errors = PasswordErrors(model.Password);
            if (errors.Count > 0)
                return Failed(errors);
            var user = users.UseToken(model.Token, "reset");
            if (user is null || !user.Email.Equals(model.Email, StringComparison.OrdinalIgnoreCase))
                return Failed([InvalidToken()]);
            Users.SetPassword(user, model.Password);
            return Succeeded();
        });

        identity.MapPost("/ConfirmEmail", (ConfirmEmailModel model, Users users) =>
        {
            var user = users.UseToken(model.Token, "confirm-email:" + model.Email);
            if (user is null)
                return Failed([InvalidToken()]);
            if (users.EmailTaken(model.Email, user.Id))
                return Failed([Error("DuplicateEmail", "Cette adresse e-mail est déjà utilisée.")]);
            user.Email = model.Email;
            return Succeeded();
        });

        var account = identity.MapGroup("").RequireAuthorization();

        account.MapPost("/ChangeEmail", (EmailModel model, Users users, ClaimsPrincipal principal) =>
        {
            var user = CurrentUser(users, principal);
            if (users.EmailTaken(model.Email, user.Id))
                return Failed([Error("DuplicateEmail", "Cette adresse e-mail est déjà utilisée.")]);
            users.CreateToken(user, "confirm-email:" + model.Email, "confirm your new e-mail: /confirm-email?email=" + Uri.EscapeDataString(model.Email) + "&token={0}");
            return Succeeded();
        });

        account.MapGet("/GeneratePhoneNumberToken", (string phoneNumber, Users users, ClaimsPrincipal principal) =>
        {
            var user = CurrentUser(users, principal);
            users.CreateToken(user, "phone:" + phoneNumber, "SMS to " + phoneNumber + ": your code is {0}", digits: true);
            return Succeeded();
        });

        account.MapPost("/ChangePhoneNumber", (PhoneModel model, Users users, ClaimsPrincipal principal) =>
        {
            var user = CurrentUser(users, principal);
            if (users.UseToken(model.Token, "phone:" + model.PhoneNumber)?.Id != user.Id)
                return Failed([InvalidToken("Token")]);
            user.PhoneNumber = model.PhoneNumber;
            return Succeeded();
        });

        account.MapPost("/ChangeUsername", async (ChangeUsernameModel model, Users users, HttpContext http) =>
        {
            var user = CurrentUser(users, http.User);
            var errors = AccountErrors(users, model.Username, null, user.Id);
            if (errors.Count > 0)
                return Failed(errors);
            user.Username = model.Username;
            await SignInCookieAsync(http, user, true);
            return Succeeded();
        });

        account.MapPost("/ChangePassword", (ChangePasswordModel model, Users users, ClaimsPrincipal principal) =>
        {
            var user = CurrentUser(users, principal);
            if (user.PasswordHash is not null && !Users.CheckPassword(user, model.CurrentPassword))
                return Failed([Error("CurrentPassword", "Le mot de passe actuel est incorrect.")]);
            var errors = PasswordErrors(model.Password);
            if (errors.Count > 0)
                return Failed(errors);
            Users.SetPassword(user, model.Password);
            return Succeeded();
        });

        account.MapPost("/DeleteAccount", (DeleteAccountModel model, Users users, ClaimsPrincipal principal) =>
        {
            var user = CurrentUser(users, principal);
            if (user.PasswordHash is not null && !Users.CheckPassword(user, model.Password))
                return Failed([Error("Password", "Le mot de passe est incorrect.")]);
            user.Deleted = true;
            return Succeeded();
        });

        account.MapPost("/RestoreAccount", (Users users, ClaimsPrincipal principal) =>
        {
            CurrentUser(users, principal).Deleted = false;
            return Results.Ok();
        });
    }

    public static User CurrentUser(Users users, ClaimsPrincipal principal) =>
        users.Get(long.Parse(principal.FindFirstValue(ClaimTypes.NameIdentifier)!)) ?? throw new UnauthorizedAccessException();

    public static bool IsLocal(string? url) =>
        !string.IsNullOrEmpty(url) && url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\'));

    private static (SignInResultModel, User?) Check(SignInModel model, Users users)
    {
        var user = users.Find(model.Username);
        if (user is null || !Users.CheckPassword(user, model.Password))
            return (new SignInResultModel(), null);
        if (user.Deleted)
            return (new SignInResultModel { IsNotAllowed = true }, null);
        return (new SignInResultModel { Succeeded = true }, user);
    }

    private static string SignInToken(Users users, User user) =>
        users.CreateToken(user, "signin", "sign-in token {0}");

    private static async Task SignInCookieAsync(HttpContext http, User user, bool persistent)
    {
        var identity = new ClaimsIdentity([
            new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()),
            new Claim(ClaimTypes.Name, user.Username)], CookieAuthenticationDefaults.AuthenticationScheme);
        await http.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(identity), new AuthenticationProperties { IsPersistent = persistent });
    }

    private static List<IdentityResultErrorModel> AccountErrors(Users users, string? username, string? email, long userId)
    {
        var errors = new List<IdentityResultErrorModel>();
        if (!string.IsNullOrWhiteSpace(username) && users.UsernameTaken(username, userId))
            errors.Add(Error("DuplicateUserName", $"Le nom d'utilisateur « {username} » est déjà utilisé."));
        if (!string.IsNullOrWhiteSpace(email) && users.EmailTaken(email, userId))
            errors.Add(Error("DuplicateEmail", $"L'adresse e-mail « {email} » est déjà utilisée."));
        return errors;
    }

    private static List<IdentityResultErrorModel> PasswordErrors(string password) =>
        (password ?? string.Empty).Length < MinPasswordLength
            ? [Error("PasswordTooShort", $"Le mot de passe doit contenir au moins {MinPasswordLength} caractères.")]
            : [];

    private static IdentityResultErrorModel Error(string code, string description) => new() { Code = code, Description = description };

    private static IdentityResultErrorModel InvalidToken(string code = "InvalidToken") => Error(code, "Le code est invalide ou a expiré.");

    private static IdentityResultModel Succeeded() => new() { Succeeded = true };

    private static IdentityResultModel Failed(List<IdentityResultErrorModel> errors) => new() { Errors = errors };
}
