/*
 * Covers the identity and helper services and the file upload path: return-URL filtering, the user
 * id from claims, query parameters of the current address, generated ids, and turning a picked
 * browser file into a BrowserFileModel. Most tests first arrange state through the test Navigation
 * manager or a rendered InputFile and then call the service, so the service reads exactly what the
 * test set up.
 */
using System.Security.Claims;
using System.Text;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace ELDELIA.Blazor.Components.Tests;

public class ServiceTests : AppTest
{
    [Theory]
    [InlineData("/compte", "/compte")]
    [InlineData("https://evil.example/compte", "/")]
    [InlineData("//evil.example/compte", "/")]
    public void GetReturnUrl_accepts_only_a_url_of_this_app(string returnUrl, string expected)
    {
        // The return URL is escaped into the query string, as the sign-in page would receive it.
        Navigation.NavigateTo("/Identity/SignIn?returnUrl=" + Uri.EscapeDataString(returnUrl));

        // The argument is the fallback. An absolute URL, or a scheme-relative one starting with
        // //, points off the app, so the result is /.
        Assert.Equal(expected, Identity.GetReturnUrl("/"));
    }

    [Fact]
    public void GetUserId_reads_the_id_of_a_signed_in_user_only()
    {
        var claims = new[] { new Claim(ClaimTypes.NameIdentifier, "42") };

        Assert.Equal(42, Identity.GetUserId<int>(new ClaimsPrincipal(new ClaimsIdentity(claims, "cookie"))));
        // The same claim in an identity built without an authentication type is not authenticated,
        // so the default 0 comes back.
        Assert.Equal(0, Identity.GetUserId<int>(new ClaimsPrincipal(new ClaimsIdentity(claims))));
        var id = Guid.NewGuid();
        // The type argument picks the parsed type, here a Guid read from its string form.
        Assert.Equal(id, Identity.GetUserId<Guid>(new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, id.ToString())], "cookie"))));
    }

    [Theory]
    [InlineData("token", "défaut", "a b+c")]
    [InlineData("email", "défaut", "défaut")]
    [InlineData("email", null, "")]
    public void GetQueryParam_reads_the_current_url(string key, string? defaultValue, string expected)
    {
        // The lower-case key token still finds Token, so the lookup ignores case, and a%20b%2Bc
        // decodes to a b+c. A missing key gives the default, or an empty string when the default
        // is null.
        Navigation.NavigateTo("/reset?Token=a%20b%2Bc");

        Assert.Equal(expected, Services.GetRequiredService<HelperService>().GetQueryParam(key, defaultValue!));
    }

    [Fact]
    public void GenerateUid_gives_distinct_ids_usable_as_html_ids()
    {
        // The pattern requires a leading u, which keeps an id from starting with a digit, followed
        // by 1 to 22 letters or digits.
        var ids = Enumerable.Range(0, 100).Select(_ => HelperService.GenerateUid()).ToList();

        Assert.Equal(100, ids.Distinct().Count());
        Assert.All(ids, id => Assert.Matches("^u[A-Za-z0-9]{1,22}$", id));
    }

    [Fact]
    public void InputFileUpload_reads_a_picked_file_through_InputFileService()
    {
        List<BrowserFileModel>? files = null;
        var cut = Render<InputFileUpload>(p => p.Add(x => x.Accept, "*/*").Add(x => x.UploadBrowserFile, f => files = f));

        // bonjour is 7 bytes in UTF-8, which is the Size checked below.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("bonjour", "note.txt", contentType: "text/plain"));

        // The upload completes asynchronously, so the assertion is retried until the callback has
        // set files.
        cut.WaitForAssertion(() => Assert.NotNull(files));
        var file = Assert.Single(files!);
        Assert.Equal(("note.txt", "text/plain", 7L), (file.Name, file.ContentType, file.Size));
        Assert.Equal("bonjour", Encoding.UTF8.GetString(file.Data));
    }

    [Fact]
    public async Task InputFileService_asks_the_browser_for_a_jpeg_copy_of_an_image()
    {
        IBrowserFile? picked = null;
        var input = Render<InputFile>(p => p.Add(x => x.OnChange, e => picked = e.File));
        input.UploadFiles(InputFileContent.CreateFromBinary([1, 2, 3], "photo.png", contentType: "image/png"));

        // An image file makes the service ask the browser for a JPEG copy over JS interop. Nothing
        // answers that call here, so it throws, which shows the image path was taken rather than a
        // plain read.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => Services.GetRequiredService<InputFileService>().GetBrowserFileAsync(picked!));
        Assert.Contains("custom", error.Message);
    }
}
