/*
 * Tests the account-change modals (email, password, phone number, username) in the same way as the
 * account forms. Each Render helper passes a Change callback that sends the model it receives
 * through IdentityService. On failure the callback gives the result back to DisplayErrors, which
 * must place server errors under the matching field. The modals submit through their own buttons
 * rather than a form. Validation cases click the button with missing or invalid input and expect a
 * field message and no request. The phone modal has two steps: a code request by GET, then a POST
 * of the number with the code.
 */
using System.Net;
using ELDELIA.Blazor.Components.Models;

namespace ELDELIA.Blazor.Components.Tests;

public class ChangeModalTests : AppTest
{
    private const string Ok = """{"succeeded":true}""";

    private IRenderedComponent<ChangeEmailModal> RenderChangeEmail()
    {
        IRenderedComponent<ChangeEmailModal> cut = null!;
        // Unlike the account forms, the modal passes its model to the callback, so the callback
        // does not read cut.Instance.Model.
        cut = Render<ChangeEmailModal>(p => p.Add(x => x.Change, async model =>
        {
            var result = await Identity.ChangeEmailAsync(model);
            if (!result.Succeeded)
                cut.Instance.DisplayErrors(result);
        }));
        return cut;
    }

    [Fact]
    public async Task ChangeEmailModal_sends_the_new_email()
    {
        Server.Answer("POST /Identity/ChangeEmail", Ok);
        var cut = RenderChangeEmail();

        cut.Find("#Email").Change("new@example.fr");
        // The click goes to the modal's own submit button. new() supplies the event arguments.
        await cut.Find("button.event-change-email").ClickAsync(new());

        Assert.Equal("new@example.fr", Server.Sent("POST /Identity/ChangeEmail").GetProperty("email").GetString());
    }

    [Theory]
    [InlineData("", "Le champ Email est obligatoire.")]
    [InlineData("new-at-example.fr", "Le champ Email n'est pas une adresse e-mail valide.")]
    public async Task ChangeEmailModal_requires_a_valid_email(string email, string message)
    {
        var cut = RenderChangeEmail();

        cut.Find("#Email").Change(email);
        await cut.Find("button.event-change-email").ClickAsync(new());

        Assert.Equal(message, FieldMessage(cut, "Email"));
        Assert.Empty(Server.Received);
    }

    /// <summary>
    /// currentPasswordVisible defaults to true, which renders the #CurrentPassword input that most
    /// tests fill.
    /// </summary>
    private IRenderedComponent<ChangePasswordModal> RenderChangePassword(bool currentPasswordVisible = true)
    {
        IRenderedComponent<ChangePasswordModal> cut = null!;
        cut = Render<ChangePasswordModal>(p => p
            .Add(x => x.CurrentPasswordVisible, currentPasswordVisible)
            .Add(x => x.Change, async model =>
            {
                var result = await Identity.ChangePasswordAsync(model);
                if (!result.Succeeded)
                    cut.Instance.DisplayErrors(result);
            }));
        return cut;
    }

    private static async Task TypeNewPasswordAsync(IRenderedComponent<ChangePasswordModal> cut)
    {
        cut.Find("#Password").Change("Secret2!");
        cut.Find("#PasswordConfirm").Change("Secret2!");
        await cut.Find("button.event-change-password").ClickAsync(new());
    }

    [Fact]
    public async Task ChangePasswordModal_sends_the_passwords_and_shows_a_wrong_current_password()
    {
        // The PasswordMismatch error is expected under #CurrentPassword, not under the new
        // password fields.
        Server.Answer("POST /Identity/ChangePassword", """{"succeeded":false,"errors":[{"code":"PasswordMismatch","description":"Mot de passe incorrect."}]}""");
        var cut = RenderChangePassword();

        cut.Find("#CurrentPassword").Change("Secret1!");
        await TypeNewPasswordAsync(cut);

        var body = Server.Sent("POST /Identity/ChangePassword");
        Assert.Equal("Secret1!", body.GetProperty("currentPassword").GetString());
        Assert.Equal("Secret2!", body.GetProperty("password").GetString());
        Assert.Equal("Secret2!", body.GetProperty("passwordConfirm").GetString());
        cut.WaitForAssertion(() => Assert.Equal("Mot de passe incorrect.", FieldMessage(cut, "CurrentPassword")));
    }

    [Fact]
    public async Task ChangePasswordModal_without_current_password_sends_a_dash_once_shown()
    {
        Server.Answer("POST /Identity/ChangePassword", Ok);
        var cut = RenderChangePassword(currentPasswordVisible: false);

        // Shows the modal through its Modal child on the dispatcher before typing. After that,
        // with the current password hidden, the request must carry "-" as currentPassword and no
        // #CurrentPassword input is rendered.
        await cut.InvokeAsync(() => cut.FindComponent<Modal>().Instance.OnShow());
        await TypeNewPasswordAsync(cut);

        Assert.Empty(cut.FindAll("#CurrentPassword"));
        Assert.Equal("-", Server.Sent("POST /Identity/ChangePassword").GetProperty("currentPassword").GetString());
    }

    [Fact]
    public async Task ChangePasswordModal_requires_the_current_password()
    {
        var cut = RenderChangePassword();

        await TypeNewPasswordAsync(cut);

        // With the current password visible but left empty, validation must stop the request even
        // though both new-password fields match.
        Assert.Equal("Le champ Mot de passe actuel est obligatoire.", FieldMessage(cut, "CurrentPassword"));
        Assert.Empty(Server.Received);
    }

    private IRenderedComponent<ChangePhoneModal> RenderChangePhone()
    {
        IRenderedComponent<ChangePhoneModal> cut = null!;
        cut = Render<ChangePhoneModal>(p => p.Add(x => x.Change, async model =>
        {
            var result = await Identity.ChangePhoneNumberAsync(model);
            if (!result.Succeeded)
                cut.Instance.DisplayErrors(result);
        }));
        return cut;
    }

    /// <summary>
    /// Finds the one button whose trimmed text matches. Single throws if no button or several
    /// buttons match.
    /// </summary>
    private static Task ClickAsync(IRenderedComponent<ChangePhoneModal> cut, string text)
        => cut.FindAll("button").Single(b => b.TextContent.Trim() == text).ClickAsync(new());

    [Fact]
    public async Task ChangePhoneModal_sends_a_code_then_the_number_with_the_code()
    {
        // The + of the number is percent-encoded as %2B in the query. The key must match that form
        // exactly, or the request gets a 404.
        Server.Answer("GET /Identity/GeneratePhoneNumberToken?phoneNumber=%2B33612345678", Ok);
        Server.Answer("POST /Identity/ChangePhoneNumber", Ok);
        var cut = RenderChangePhone();

        cut.Find("#PhoneNumber").Change("+33612345678");
        await ClickAsync(cut, "Suivant");
        // #Token appears only after the code request has re-rendered the modal, so the test waits
        // for it.
        cut.WaitForElement("#Token").Change("123456");
        // The final button posts the number together with the code typed at the second step.
        await cut.Find("button.event-change-phone").ClickAsync(new());

        var body = Server.Sent("POST /Identity/ChangePhoneNumber");
        Assert.Equal("+33612345678", body.GetProperty("phoneNumber").GetString());
        Assert.Equal("123456", body.GetProperty("token").GetString());
    }

    [Fact]
    public async Task ChangePhoneModal_requires_a_number_before_sending_a_code()
    {
        var cut = RenderChangePhone();

        await ClickAsync(cut, "Suivant");

        // "Suivant" validates the number before requesting a code, so an empty number gives a
        // field message and no GET.
        cut.WaitForAssertion(() => Assert.Equal("Le champ Téléphone mobile est obligatoire.", FieldMessage(cut, "PhoneNumber")));
        Assert.Empty(Server.Received);
    }

    private IRenderedComponent<ChangeUsernameModal> RenderChangeUsername()
    {
        IRenderedComponent<ChangeUsernameModal> cut = null!;
        cut = Render<ChangeUsernameModal>(p => p.Add(x => x.Change, async model =>
        {
            var result = await Identity.ChangeUsernameAsync(model);
            if (!result.Succeeded)
                cut.Instance.DisplayErrors(result);
        }));
        return cut;
    }

    [Fact]
    public async Task ChangeUsernameModal_sends_the_name_and_shows_a_taken_name()
    {
        // The DuplicateUserName description is expected under the #Username field.
        Server.Answer("POST /Identity/ChangeUsername", """{"succeeded":false,"errors":[{"code":"DuplicateUserName","description":"Nom déjà pris."}]}""");
        var cut = RenderChangeUsername();

        cut.Find("#Username").Change("bob");
        await cut.Find("button.event-change-username").ClickAsync(new());

        Assert.Equal("bob", Server.Sent("POST /Identity/ChangeUsername").GetProperty("username").GetString());
        cut.WaitForAssertion(() => Assert.Equal("Nom déjà pris.", FieldMessage(cut, "Username")));
    }

    [Fact]
    public async Task ChangeUsernameModal_requires_a_name()
    {
        var cut = RenderChangeUsername();

        await cut.Find("button.event-change-username").ClickAsync(new());

        Assert.Equal("Le champ Nom d'utilisateur est obligatoire.", FieldMessage(cut, "Username"));
        Assert.Empty(Server.Received);
    }
}
