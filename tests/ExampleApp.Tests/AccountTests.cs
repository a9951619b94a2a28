/*
 * Drives the account pages end to end with Playwright against the example app that the shared
 * fixture starts, opening a new browser page per test. SignInAsync, SignedInAsync and
 * SignedUpAsync are the building blocks. Each sign-up creates a fresh random user, so tests that
 * rename, change or delete an account leave alice, who exists before any test runs, unchanged.
 * Mail and SMS contents are taken from the app's log: the tests wait for a matching line, pull the
 * link or code out of a regex group, and carry on in the same page.
 */
namespace ExampleApp.Tests;

/// <summary>
/// Every test in the collection runs against the same running app, so users created by one test
/// remain visible to others.
/// </summary>
[Collection(nameof(ExampleAppFixture))]
public class AccountTests(ExampleAppFixture app)
{
    /// <summary>
    /// The password of the alice account, used by every test that signs her in.
    /// </summary>
    private const string AlicePassword = "alice-password";

    /// <summary>
    /// returnUrl is appended as written, so callers pass it with its leading ? and already escaped.
    /// Nothing waits after the click; callers check the outcome themselves.
    /// </summary>
    private static async Task SignInAsync(IPage page, string username, string password, string returnUrl = "")
    {
        await page.GotoAsync("signin" + returnUrl);
        await page.FillAsync("#Username", username);
        await page.FillAsync("#Password", password);
        await page.ClickAsync("button.event-signin");
    }

    private async Task<IPage> SignedInAsync(string username, string password)
    {
        var page = await app.NewPageAsync();
        await SignInAsync(page, username, password);
        // Waiting for the account name proves the sign-in reached the account page before the page
        // is handed back.
        await Assertions.Expect(page.Locator("#account-name")).ToHaveTextAsync(username);
        return page;
    }

    /// <summary>
    /// A new user, signed up through the SignUp page
    /// </summary>
    private async Task<(IPage Page, string Username, string Email)> SignedUpAsync(string password = "secret-1")
    {
        // Eight hex characters of a new Guid keep usernames distinct across tests and runs, and
        // the e-mail is built from the name, so it is distinct too.
        var username = "u" + Guid.NewGuid().ToString("N")[..8];
        var email = username + "@example.test";
        var page = await app.NewPageAsync("signup");
        await page.FillAsync("#Username", username);
        await page.FillAsync("#Email", email);
        await page.FillAsync("#Password", password);
        await page.CheckAsync("#Terms");
        await page.ClickAsync("button.event-signup");
        await Assertions.Expect(page.Locator("#signup-done")).ToBeVisibleAsync();
        return (page, username, email);
    }

    private static async Task ExpectMessageAsync(IPage page, string text) =>
        await Assertions.Expect(page.Locator("#account-message")).ToHaveTextAsync(text);

    [Fact]
    public async Task SignIn_ShowsTheErrorOfAWrongPassword_ThenReachesTheReturnUrl()
    {
        var page = await app.NewPageAsync();
        await SignInAsync(page, "alice", "wrong", "?returnUrl=%2Faccount%3Fx%3D1");
        // The wrong password leaves the form on screen with the error, so the same form is filled
        // again below.
        await Assertions.Expect(page.Locator(".validation-errors")).ToContainTextAsync("Adresse e-mail ou mot de passe incorrect.");

        await page.FillAsync("#Password", AlicePassword);
        await page.ClickAsync("button.event-signin");
        // The escaped returnUrl decodes to /account?x=1, and its query string survives the
        // redirect.
        await page.WaitForURLAsync(app.BaseUrl + "account?x=1");
        await Assertions.Expect(page.Locator("#account-name")).ToHaveTextAsync("alice");
    }

    [Fact]
    public async Task SignIn_RefusesAReturnUrlOffTheSite()
    {
        var page = await app.NewPageAsync();
        // A return URL pointing at another host is dropped, and the default account page is used.
        await SignInAsync(page, "alice", AlicePassword, "?returnUrl=https%3A%2F%2Fexample.org%2F");
        await page.WaitForURLAsync(app.BaseUrl + "account");
    }

    [Fact]
    public async Task SignIn_RedirectsASignedInUser()
    {
        var page = await SignedInAsync("alice", AlicePassword);
        await page.GotoAsync("signin");
        // Opening sign-in while already signed in leads straight to the account page.
        await page.WaitForURLAsync(app.BaseUrl + "account");
    }

    [Fact]
    public async Task Account_ShowsTheUserIdOfTheSignedInUser()
    {
        var page = await SignedInAsync("alice", AlicePassword);
        // Alice's id is 1, so the id shown comes from the signed-in user.
        await Assertions.Expect(page.Locator("#account-id")).ToHaveTextAsync("1");
    }

    [Fact]
    public async Task SignUp_CreatesAnAccountThatSignsIn()
    {
        var (_, username, _) = await SignedUpAsync();
        // SignedInAsync succeeds only when the account name shows the new user, proving the
        // created account signs in.
        await SignedInAsync(username, "secret-1");
    }

    [Fact]
    public async Task SignUp_ShowsTheErrorOfATakenUsername()
    {
        var page = await app.NewPageAsync("signup");
        await page.FillAsync("#Username", "alice");
        await page.FillAsync("#Email", "other@example.test");
        await page.FillAsync("#Password", "secret-1");
        await page.CheckAsync("#Terms");
        await page.ClickAsync("button.event-signup");
        // alice already exists, so the form reports the name as taken.
        await Assertions.Expect(page.Locator(".validation-errors")).ToContainTextAsync("« alice » est déjà utilisé");
    }

    [Fact]
    public async Task SignUpOneClick_SignsInTheNewUserThroughSignInToken()
    {
        var page = await app.NewPageAsync("signup-oneclick");
        await page.CheckAsync("#Terms");
        await page.ClickAsync("button.event-signup");
        await page.WaitForURLAsync(app.BaseUrl + "account");
        // One-click sign-up takes no credentials. Landing on account with a name of user followed
        // by digits shows that the generated user was signed in.
        await Assertions.Expect(page.Locator("#account-name")).ToHaveTextAsync(new System.Text.RegularExpressions.Regex("^user\\d+$"));
    }

    [Fact]
    public async Task ForgotPassword_ThenResetWithTheMailedToken_SignsInWithTheNewPassword()
    {
        var (page, username, email) = await SignedUpAsync();
        await page.GotoAsync("forgot");
        await page.FillAsync("#Email", email);
        await page.ClickAsync("button.event-forgot-password");
        await Assertions.Expect(page.GetByText("vous allez recevoir un e-mail")).ToBeVisibleAsync();

        // The regex captures the reset path with its token. The leading slash is trimmed so the
        // path resolves against the base URL, like the other relative paths in these tests.
        var link = await app.WaitForLogAsync($"To {username}: reset your password: (/forgot-reset\\S+)");
        await page.GotoAsync(link.Groups[1].Value.TrimStart('/'));
        await page.FillAsync("#Password", "secret-2");
        await page.FillAsync("#PasswordConfirm", "secret-2");
        await page.ClickAsync("button.event-reset-password");
        await Assertions.Expect(page.Locator("#reset-done")).ToBeVisibleAsync();
        await SignedInAsync(username, "secret-2");
    }

    [Fact]
    public async Task ConfirmEmail_ConfirmsTheMailedToken_AndRefusesABadOne()
    {
        var (page, username, _) = await SignedUpAsync();
        // A made-up token is refused first, showing the danger text, before the real mailed link
        // is followed in the same page.
        await page.GotoAsync("confirm-email?email=x%40example.test&token=bad");
        await Assertions.Expect(page.Locator("p.text-danger")).ToBeVisibleAsync();

        var link = await app.WaitForLogAsync($"To {username}: confirm your e-mail: (/confirm-email\\S+)");
        await page.GotoAsync(link.Groups[1].Value.TrimStart('/'));
        await Assertions.Expect(page.Locator("p.text-success")).ToHaveTextAsync("Votre adresse e-mail a bien été confirmée. Merci !");
    }

    [Fact]
    public async Task ChangeEmail_SendsAConfirmationToTheNewAddress()
    {
        var (_, username, _) = await SignedUpAsync();
        var page = await SignedInAsync(username, "secret-1");
        await page.ClickAsync("#change-email");
        // Selectors are scoped to .modal.show, the dialog currently open.
        await page.FillAsync(".modal.show #Email", "new-" + username + "@example.test");
        await page.ClickAsync(".modal.show button.event-change-email");
        await ExpectMessageAsync(page, $"Un lien de confirmation a été envoyé à new-{username}@example.test.");
        // Only the log line is checked; this test does not follow the link to confirm the new
        // address.
        await app.WaitForLogAsync($"To {username}: confirm your new e-mail: /confirm-email\\?email=new-{username}");
    }

    [Fact]
    public async Task ChangePassword_ChangesThePasswordOfTheSignedInUser()
    {
        var (_, username, _) = await SignedUpAsync();
        var page = await SignedInAsync(username, "secret-1");
        await page.ClickAsync("#change-password");
        await page.FillAsync(".modal.show #CurrentPassword", "secret-1");
        await page.FillAsync(".modal.show #Password", "secret-3");
        await page.FillAsync(".modal.show #PasswordConfirm", "secret-3");
        await page.ClickAsync(".modal.show button.event-change-password");
        await ExpectMessageAsync(page, "Mot de passe changé.");
        // Signing in again with the new password proves the change was stored.
        await SignedInAsync(username, "secret-3");
    }

    [Fact]
    public async Task ChangePhone_SendsATokenThenChangesTheNumber()
    {
        var (_, username, _) = await SignedUpAsync();
        var page = await SignedInAsync(username, "secret-1");
        await page.ClickAsync("#change-phone");
        await page.FillAsync(".modal.show #PhoneNumber", "+33612345678");
        // The primary footer button asks for the SMS code, which is then read from the log and
        // typed in. The plus sign is escaped because it is a regex quantifier.
        await page.ClickAsync(".modal.show .modal-footer button.btn-primary");
        var sms = await app.WaitForLogAsync($"To {username}: SMS to \\+33612345678: your code is (\\d+)");
        await page.FillAsync(".modal.show #Token", sms.Groups[1].Value);
        await page.ClickAsync(".modal.show button.event-change-phone");
        await ExpectMessageAsync(page, "Téléphone changé : +33612345678.");
    }

    [Fact]
    public async Task ChangeUsername_ChangesTheUsername()
    {
        var (_, username, _) = await SignedUpAsync();
        var page = await SignedInAsync(username, "secret-1");
        await page.ClickAsync("#change-username");
        await page.FillAsync(".modal.show #Username", "renamed-" + username);
        await page.ClickAsync(".modal.show button.event-change-username");
        await ExpectMessageAsync(page, $"Nom d'utilisateur changé : renamed-{username}.");
        await SignedInAsync("renamed-" + username, "secret-1");
    }

    [Fact]
    public async Task DeleteAccount_RefusesSignIn_UntilTheAccountIsRestored()
    {
        var (_, username, _) = await SignedUpAsync();
        var page = await SignedInAsync(username, "secret-1");
        await page.ClickAsync("#delete-account");
        await page.FillAsync(".modal.show #DeletePassword", "secret-1");
        // Deletion requires the current password and is confirmed with the danger button in the
        // dialog footer.
        await page.ClickAsync(".modal.show .modal-footer button.btn-danger");
        await ExpectMessageAsync(page, "Compte supprimé.");

        // A separate page tries to sign in as the deleted user, while the original page keeps its
        // session for the restore step.
        var other = await app.NewPageAsync();
        await SignInAsync(other, username, "secret-1");
        await Assertions.Expect(other.Locator(".validation-errors")).ToContainTextAsync("n'est pas autorisé");

        await page.ClickAsync("#restore-account");
        await ExpectMessageAsync(page, "Compte restauré.");
        await SignedInAsync(username, "secret-1");
    }

    [Fact]
    public async Task SignOut_RemovesTheOfflineAccount_AndSignsOutOfTheBackEnd()
    {
        var page = await SignedInAsync("alice", AlicePassword);
        await page.ClickAsync("#sign-out");
        await page.WaitForURLAsync(new System.Text.RegularExpressions.Regex("authentication/logged-out"));
        // Signing out removes the offline account from localStorage.
        Assert.Null(await page.EvaluateAsync<string?>("localStorage.getItem('userAccount')"));

        await page.GotoAsync("account");
        // After sign-out the account page redirects to sign-in with a return URL.
        await page.WaitForURLAsync(new System.Text.RegularExpressions.Regex("/signin\\?returnUrl="));
    }

    [Fact]
    public async Task OfflineAccount_KeepsTheUserSignedIn_WhenTheBackEndIsUnreachable()
    {
        var page = await SignedInAsync("alice", AlicePassword);
        Assert.Contains("alice", await page.EvaluateAsync<string>("localStorage.getItem('userAccount')"));

        // Aborting the connect and well-known requests and clearing session storage leave the
        // reload only the account kept in localStorage to go on.
        await page.RouteAsync("**/connect/**", route => route.AbortAsync());
        await page.RouteAsync("**/.well-known/**", route => route.AbortAsync());
        await page.EvaluateAsync("sessionStorage.clear()");
        await page.ReloadAsync();
        await Assertions.Expect(page.Locator("#account-name")).ToHaveTextAsync("alice");
    }

    [Fact]
    public async Task Modal_ClosesWithTheBrowsersBackButton()
    {
        var page = await app.NewPageAsync();
        await page.ClickAsync("#open-modal");
        await Assertions.Expect(page.Locator("#modal-state")).ToHaveTextAsync("ouverte");
        // Back closes the open modal, as the state text and the absence of .modal.show confirm.
        await page.GoBackAsync();
        await Assertions.Expect(page.Locator("#modal-state")).ToHaveTextAsync("fermée");
        await Assertions.Expect(page.Locator(".modal.show")).ToHaveCountAsync(0);
    }
}
