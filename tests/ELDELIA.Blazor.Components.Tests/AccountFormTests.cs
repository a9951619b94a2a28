/*
 * Drives the account forms (sign-in, sign-up, one-click sign-up, forgot password, password reset)
 * and the email confirmation view through bUnit against the FakeServer set up by AppTest. Each
 * Render helper wires the form's submit callback to the matching IdentityService call and, on a
 * failed result, hands that result back to the component's DisplayErrors. A test then fills
 * inputs, submits, and checks both the JSON body the server received and the messages rendered.
 * Validation tests submit incomplete forms and check that no request reached the server. Answers
 * must be registered on Server before submitting, because an unanswered request gets a 404.
 */
using System.Net;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Resources;

namespace ELDELIA.Blazor.Components.Tests;

public class AccountFormTests : AppTest
{
    /// <summary>
    /// Failed identity result. The sign-up test expects its DuplicateEmail error to appear under
    /// the Email field, with its description shown as is.
    /// </summary>
    private const string Failure = """{"succeeded":false,"errors":[{"code":"DuplicateEmail","description":"Adresse déjà utilisée."}]}""";

    private IRenderedComponent<SignIn> RenderSignIn()
    {
        // Declared before Render so the callback can capture it. The callback reads cut.Instance
        // only on submit, after the assignment below has run.
        IRenderedComponent<SignIn> cut = null!;
        cut = Render<SignIn>(p => p.Add(x => x.OnSignIn, async () =>
        {
            var result = await Identity.SignInAsync(cut.Instance.Model);
            if (!result.Succeeded)
                cut.Instance.DisplayErrors(result);
        }));
        return cut;
    }

    [Fact]
    public async Task SignIn_sends_its_model_and_shows_the_refusal()
    {
        // Answer serializes this to camel-case JSON, so the service reads a failure with neither
        // lockout nor not-allowed set. The test expects that case to show the generic
        // email-or-password error.
        Server.Answer("POST /Identity/SignIn", new SignInResultModel { Succeeded = false });
        var cut = RenderSignIn();

        cut.Find("#Username").Change("alice");
        cut.Find("#Password").Change("secret");
        // Change(true) on the checkbox sets RememberMe, which is checked below as rememberMe in
        // the sent body.
        cut.Find("#RememberMe").Change(true);
        await cut.Find("form").SubmitAsync();

        // Sent fails unless exactly one request with this key was made, and returns that request's
        // body parsed as JSON.
        var body = Server.Sent("POST /Identity/SignIn");
        Assert.Equal("alice", body.GetProperty("username").GetString());
        Assert.Equal("secret", body.GetProperty("password").GetString());
        Assert.True(body.GetProperty("rememberMe").GetBoolean());
        cut.WaitForAssertion(() => Assert.Contains(SignInResx.EmailOrPasswordError, Messages(cut)));
    }

    /// <summary>
    /// Each case sets one flag. lockedOut alone must give AccountLockedOutError, and notAllowed
    /// alone must give NotAllowedError. The resource name is resolved below under the fr-FR
    /// culture.
    /// </summary>
    [Theory]
    [InlineData(true, false, nameof(SignInResx.AccountLockedOutError))]
    [InlineData(false, true, nameof(SignInResx.NotAllowedError))]
    public async Task SignIn_explains_a_locked_or_not_allowed_account(bool lockedOut, bool notAllowed, string resource)
    {
        var cut = Render<SignIn>();

        // Called through InvokeAsync so DisplayErrors runs on the renderer's dispatcher. No server
        // call takes place in this test.
        await cut.InvokeAsync(() => cut.Instance.DisplayErrors(new SignInResultModel { IsLockedOut = lockedOut, IsNotAllowed = notAllowed }));

        // Exactly one message must be rendered, and it must be the resource text for the flag that
        // was set.
        Assert.Equal([SignInResx.ResourceManager.GetString(resource)!], Messages(cut));
    }

    [Fact]
    public async Task SignIn_shows_a_retry_message_when_the_server_fails()
    {
        // An HTML body is served as text/plain with status 500, not as JSON. The form is expected
        // to show a retry message instead of failing.
        Server.Answer("POST /Identity/SignIn", "<html>Erreur</html>", HttpStatusCode.InternalServerError);
        var cut = RenderSignIn();

        cut.Find("#Username").Change("alice");
        cut.Find("#Password").Change("secret");
        await cut.Find("form").SubmitAsync();

        // WaitForAssertion retries until the asynchronous submit has rendered the message.
        cut.WaitForAssertion(() => Assert.Contains("Une erreur inconnue s'est produite, veuillez réessayer plus tard.", Messages(cut)));
    }

    [Fact]
    public async Task SignIn_requires_a_username()
    {
        var cut = RenderSignIn();

        cut.Find("#Password").Change("secret");
        await cut.Find("form").SubmitAsync();

        // FieldMessage looks for the message inside the parent element of the #Username input.
        Assert.Equal("Le champ Nom d'utilisateur est obligatoire.", FieldMessage(cut, "Username"));
        // Validation stops the submit before any HTTP call, so FakeServer recorded nothing.
        Assert.Empty(Server.Received);
    }

    private IRenderedComponent<SignUp> RenderSignUp()
    {
        IRenderedComponent<SignUp> cut = null!;
        cut = Render<SignUp>(p => p.Add(x => x.OnSignUp, async () =>
        {
            var result = await Identity.SignUpAsync(cut.Instance.Model);
            if (!result.Succeeded)
                cut.Instance.DisplayErrors(result);
        }));
        return cut;
    }

    [Fact]
    public async Task SignUp_sends_its_model_and_shows_a_server_error_under_its_field()
    {
        Server.Answer("POST /Identity/SignUp", Failure);
        var cut = RenderSignUp();

        cut.Find("#Username").Change("alice");
        cut.Find("#Email").Change("alice@example.fr");
        cut.Find("#Password").Change("Secret1!");
        // Terms must be checked, otherwise validation blocks the request, as
        // SignUp_refuses_unaccepted_terms shows.
        cut.Find("#Terms").Change(true);
        await cut.Find("form").SubmitAsync();

        var body = Server.Sent("POST /Identity/SignUp");
        Assert.Equal("alice", body.GetProperty("username").GetString());
        Assert.Equal("alice@example.fr", body.GetProperty("email").GetString());
        Assert.Equal("Secret1!", body.GetProperty("password").GetString());
        Assert.True(body.GetProperty("terms").GetBoolean());
        // The DuplicateEmail description is expected under the Email field, not only in a list of
        // form messages.
        cut.WaitForAssertion(() => Assert.Equal("Adresse déjà utilisée.", FieldMessage(cut, "Email")));
    }

    [Fact]
    public async Task SignUp_requires_an_email()
    {
        var cut = RenderSignUp();

        cut.Find("#Password").Change("Secret1!");
        cut.Find("#Terms").Change(true);
        await cut.Find("form").SubmitAsync();

        Assert.Equal("Le champ Email est obligatoire.", FieldMessage(cut, "Email"));
        Assert.Empty(Server.Received);
    }

    [Fact]
    public async Task SignUp_refuses_unaccepted_terms()
    {
        var cut = RenderSignUp();

        cut.Find("#Email").Change("alice@example.fr");
        cut.Find("#Password").Change("Secret1!");
        await cut.Find("form").SubmitAsync();

        // An unchecked Terms box is detected through the text-danger class on its label, not
        // through a field message.
        Assert.Contains("text-danger", cut.Find("label[for=Terms]").ClassName);
        Assert.Empty(Server.Received);
    }

    private IRenderedComponent<SignUpOneClick> RenderSignUpOneClick()
    {
        IRenderedComponent<SignUpOneClick> cut = null!;
        cut = Render<SignUpOneClick>(p => p.Add(x => x.OnSignUp, async () =>
        {
            // The one-click call yields both a result and a token. On success the token signs the
            // user in with rememberMe true and return URL "/", which navigates the browser.
            var (result, token) = await Identity.SignUpOneClickAsync(cut.Instance.Model);
            if (result.Succeeded)
                await Identity.SignInTokenAsync(token, true, "/");
            else
                cut.Instance.DisplayErrors(result);
        }));
        return cut;
    }

    [Fact]
    public async Task SignUpOneClick_creates_the_account_and_signs_in_with_its_token()
    {
        // A plain string body is not serialized. Because it does not start with { or [, it is
        // served as text/plain and read as the raw token.
        Server.Answer("POST /Identity/SignUpOneClick", "tok+1/2");
        var cut = RenderSignUpOneClick();

        cut.Find("#Terms").Change(true);
        await cut.Find("form").SubmitAsync();

        Assert.True(Server.Sent("POST /Identity/SignUpOneClick").GetProperty("terms").GetBoolean());
        // The query percent-encodes its values: "tok+1/2" becomes tok%2B1%2F2 and "/" becomes %2F.
        // The boolean true is written as True.
        cut.WaitForAssertion(() => Assert.Equal("http://localhost/Identity/SignInToken?t=tok%2B1%2F2&rememberMe=True&returnUrl=%2F", Navigation.Uri));
    }

    [Fact]
    public async Task SignUpOneClick_refuses_unaccepted_terms()
    {
        var cut = RenderSignUpOneClick();

        await cut.Find("form").SubmitAsync();

        Assert.Contains("text-danger", cut.Find("label[for=Terms]").ClassName);
        Assert.Empty(Server.Received);
    }

    private IRenderedComponent<ForgotPassword> RenderForgotPassword()
    {
        IRenderedComponent<ForgotPassword> cut = null!;
        cut = Render<ForgotPassword>(p => p.Add(x => x.OnForgotPassowrd, async () =>
        {
            await Identity.ForgotPasswordAsync(cut.Instance.Model);
            // Re-renders the component with IsSend set to true. That parameter makes the component
            // show the confirmation paragraph checked below.
            cut.Render(q => q.Add(x => x.IsSend, true));
        }));
        return cut;
    }

    [Fact]
    public async Task ForgotPassword_sends_the_email_and_confirms()
    {
        // An empty body is served as text/plain. The test only needs the request to get a 200
        // answer.
        Server.Answer("POST /Identity/Forgot", "");
        var cut = RenderForgotPassword();

        cut.Find("#Email").Change("alice@example.fr");
        await cut.Find("form").SubmitAsync();

        Assert.Equal("alice@example.fr", Server.Sent("POST /Identity/Forgot").GetProperty("email").GetString());
        cut.WaitForAssertion(() => Assert.Equal(ForgotPasswordResx.Confirmed, cut.Find("p.text-success").TextContent));
    }

    [Fact]
    public async Task ForgotPassword_requires_an_email()
    {
        var cut = RenderForgotPassword();

        await cut.Find("form").SubmitAsync();

        Assert.Equal("Le champ Email est obligatoire.", FieldMessage(cut, "Email"));
        Assert.Empty(Server.Received);
    }

    private IRenderedComponent<ForgotPasswordReset> RenderForgotPasswordReset()
    {
        // Navigates first so the component can read token and email from the query when it
        // renders. The %40 must come back decoded as @ in the posted email.
        Navigation.NavigateTo("/Identity/ForgotReset?token=T0K3N&email=alice%40example.fr");
        IRenderedComponent<ForgotPasswordReset> cut = null!;
        cut = Render<ForgotPasswordReset>(p => p.Add(x => x.OnReset, async () =>
        {
            var result = await Identity.ForgotPasswordResetAsync(cut.Instance.Model);
            if (!result.Succeeded)
                cut.Instance.DisplayErrors(result);
        }));
        return cut;
    }

    [Fact]
    public async Task ForgotPasswordReset_sends_the_new_password_with_the_link_token()
    {
        Server.Answer("POST /Identity/ForgotReset", new IdentityResultModel { Succeeded = true });
        var cut = RenderForgotPasswordReset();

        cut.Find("#Password").Change("Secret1!");
        cut.Find("#PasswordConfirm").Change("Secret1!");
        await cut.Find("form").SubmitAsync();

        var body = Server.Sent("POST /Identity/ForgotReset");
        Assert.Equal("T0K3N", body.GetProperty("token").GetString());
        Assert.Equal("alice@example.fr", body.GetProperty("email").GetString());
        Assert.Equal("Secret1!", body.GetProperty("password").GetString());
        Assert.Equal("Secret1!", body.GetProperty("passwordConfirm").GetString());
    }

    [Fact]
    public async Task ForgotPasswordReset_requires_a_password_and_a_matching_confirmation()
    {
        var cut = RenderForgotPasswordReset();

        cut.Find("#PasswordConfirm").Change("Secret1!");
        await cut.Find("form").SubmitAsync();

        Assert.Equal("Le champ Mot de passe est obligatoire.", FieldMessage(cut, "Password"));
        // PasswordConfirm gets a mismatch message naming both display names, because an empty
        // Password does not equal the typed confirmation.
        Assert.Equal("Les champs Confirmation mot de passe et Mot de passe ne correspondent pas.", FieldMessage(cut, "PasswordConfirm"));
        Assert.Empty(Server.Received);
    }

    /// <summary>
    /// The expected value is a ConfirmEmailResx key for the success and generic-error cases. For a
    /// server error it is the literal description to show.
    /// </summary>
    [Theory]
    [InlineData("""{"succeeded":true}""", nameof(ConfirmEmailResx.Confirmed))]
    [InlineData("""{"succeeded":false,"errors":[{"code":"InvalidToken","description":"Jeton invalide."}]}""", "Jeton invalide.")]
    [InlineData("""{"succeeded":false}""", nameof(ConfirmEmailResx.Error))]
    public async Task ConfirmEmail_shows_what_the_server_answered(string answer, string expected)
    {
        Server.Answer("POST /Identity/ConfirmEmail", answer);

        // The service is called directly and its result is passed to ConfirmEmail as a parameter,
        // so the component itself makes no request.
        var result = await Identity.ConfirmEmailAsync(new ConfirmEmailModel { Email = "alice@example.fr", Token = "T0K3N" });
        var cut = Render<ConfirmEmail>(p => p.Add(x => x.Result, result));

        Assert.Equal("T0K3N", Server.Sent("POST /Identity/ConfirmEmail").GetProperty("token").GetString());
        // ResourceManager.GetString returns null for a name that is not a resource key, so "Jeton
        // invalide." falls through and is compared as is.
        Assert.Equal(ConfirmEmailResx.ResourceManager.GetString(expected) ?? expected, cut.Find("p").TextContent);
    }
}
