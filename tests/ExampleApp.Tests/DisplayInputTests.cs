/*
 * Drives the example app's display, inputs, upload and report pages in headless Chromium through
 * the shared collection fixture. Each test opens its page with app.NewPageAsync, which gives it a
 * fresh fr-FR browser context, and asserts on element ids that the pages render. The upload tests
 * build real PNG files in the page's own canvas with PngAsync. The modal tests open a modal with
 * ModalAsync and check its outcome with ExpectClosedWithMessageAsync. Three of them also wait for
 * the back end's log line through app.WaitForLogAsync, so they depend on the fixture capturing the
 * back end's standard output.
 */
namespace ExampleApp.Tests;

/// <summary>
/// The display components, the inputs, InputFileUpload and the block/report modals on the example's pages
/// </summary>
[Collection(nameof(ExampleAppFixture))]
public class DisplayInputTests(ExampleAppFixture app)
{
    [Fact]
    public async Task Avatar_ShowsTheInitialsInThePaletteColourOfTheName_OrThePicture()
    {
        var page = await app.NewPageAsync("display");
        var initials = page.Locator("#avatar-initials");
        await Assertions.Expect(initials).ToHaveTextAsync("AM");
        // Colors.GetColorFromPalette("Alice Martin") is #2f9e77
        await Assertions.Expect(initials).ToHaveCSSAsync("background-color", "rgb(47, 158, 119)");
        // The computed border-radius keeps the percentage as written, so 50% checks the round
        // shape rather than a pixel value.
        await Assertions.Expect(initials).ToHaveCSSAsync("border-radius", "50%");
        // decode() waits until the picture has loaded and rejects if it cannot be decoded, which
        // fails the evaluation; a naturalWidth above zero then shows that real pixel data arrived.
        Assert.True(await page.Locator("#avatar-picture img").EvaluateAsync<bool>("async img => { await img.decode(); return img.naturalWidth > 0; }"));
    }

    [Fact]
    public async Task UserItem_GivesTheClickToTheHost()
    {
        var page = await app.NewPageAsync("display");
        // The click lands on the inner .item element, and the host's handler is observed only
        // through the name it writes into #user-item-clicked.
        await page.ClickAsync("#user-item .item");
        await Assertions.Expect(page.Locator("#user-item-clicked")).ToHaveTextAsync("Alice Martin");
    }

    [Fact]
    public async Task Spinner_ShowsEachType()
    {
        var page = await app.NewPageAsync("display");
        // Each tuple pairs a Spinner type, which is also the id suffix, with the full class list
        // it must render; ToHaveClassAsync with a plain string matches the whole class attribute,
        // so an extra or missing class fails.
        foreach (var (type, classes) in new[] { ("Border", "spinner-border"), ("BorderSM", "spinner-border spinner-border-sm"), ("Grow", "spinner-grow"), ("GrowSM", "spinner-grow spinner-grow-sm") })
        {
            await Assertions.Expect(page.Locator("#spinner-" + type)).ToHaveClassAsync(classes);
            await Assertions.Expect(page.Locator("#spinner-" + type)).ToBeVisibleAsync();
        }
    }

    [Fact]
    public async Task ErrorUnknown_GoesBackToTheHomePage()
    {
        var page = await app.NewPageAsync("display");
        await page.ClickAsync("text=Retour à l'accueil");
        // A string without wildcards must match the URL exactly, so landing on any path or query
        // other than the base URL times out.
        await page.WaitForURLAsync(app.BaseUrl);
    }

    [Fact]
    public async Task Label_ReadsTheDisplayAttribute_AlsoThroughMetadataType()
    {
        var page = await app.NewPageAsync("display");
        await Assertions.Expect(page.Locator("#label-display")).ToHaveTextAsync("Nom complet");
        // The second label takes its text from the display name reached through a metadata type,
        // not from an attribute on the property itself.
        await Assertions.Expect(page.Locator("#label-metadata")).ToHaveTextAsync("Motif du signalement");
    }

    [Fact]
    public async Task FormWithPassword_ShowsTheErrorsGivenToDisplayErrors_ThenSubmits()
    {
        var page = await app.NewPageAsync("display");
        // Five characters trip the 8-character minimum named in the expected message, which must
        // appear as a div.validation-message.
        await page.FillAsync("#Password", "court");
        await page.FillAsync("#PasswordConfirm", "court");
        await page.ClickAsync("#password-submit");
        await Assertions.Expect(page.Locator("div.validation-message")).ToHaveTextAsync("Le mot de passe doit contenir au moins 8 caractères.");

        // Ten characters pass the minimum and both fields match; afterwards no validation message
        // may remain, so errors from the first submit must be cleared.
        await page.FillAsync("#Password", "assez long");
        await page.FillAsync("#PasswordConfirm", "assez long");
        await page.ClickAsync("#password-submit");
        await Assertions.Expect(page.Locator("#form-message")).ToHaveTextAsync("Mot de passe enregistré.");
        await Assertions.Expect(page.Locator("div.validation-message")).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task InputSelectEnum_BindsTheModel()
    {
        var page = await app.NewPageAsync("inputs");
        // Selecting by label rather than value checks the enum member's display name: the option
        // shown as Bleu ciel must bind the member whose ToString is BleuCiel.
        await page.SelectOptionAsync("#inputs-color", new SelectOptionValue { Label = "Bleu ciel" });
        await Assertions.Expect(page.Locator("#inputs-color-value")).ToHaveTextAsync("BleuCiel");
    }

    [Fact]
    public async Task InputRadioEnum_BindsTheModel()
    {
        var page = await app.NewPageAsync("inputs");
        // GetByLabel is scoped to #inputs-size so that only this radio group is searched; the
        // accented label maps to a member name without accents.
        await page.Locator("#inputs-size").GetByLabel("Très grande").CheckAsync();
        await Assertions.Expect(page.Locator("#inputs-size-value")).ToHaveTextAsync("TresGrande");
    }

    [Fact]
    public async Task InputCheckboxEnum_BindsTheFlags()
    {
        var page = await app.NewPageAsync("inputs");
        var days = page.Locator("#inputs-days");
        // Two checked boxes must combine both flags, and the text is the flags enum's ToString,
        // which joins set members with a comma and a space.
        await days.GetByLabel("Lundi").CheckAsync();
        await days.GetByLabel("Mercredi").CheckAsync();
        await Assertions.Expect(page.Locator("#inputs-days-value")).ToHaveTextAsync("Lundi, Mercredi");
        // Unchecking Lundi must clear only that bit, leaving Mercredi.
        await days.GetByLabel("Lundi").UncheckAsync();
        await Assertions.Expect(page.Locator("#inputs-days-value")).ToHaveTextAsync("Mercredi");
    }

    [Fact]
    public async Task InputSelectDate_BindsTheDate_ShownInTheCurrentCulture()
    {
        var page = await app.NewPageAsync("inputs");
        var date = page.Locator("#inputs-date");
        // Options are picked by value, day 5 and month 3; until the year is also chosen the bound
        // date stays unset, which the empty text checks.
        await date.GetByLabel("Jour").SelectOptionAsync("5");
        await date.GetByLabel("Mois").SelectOptionAsync("3");
        await Assertions.Expect(page.Locator("#inputs-date-value")).ToBeEmptyAsync();
        await date.GetByLabel("Année").SelectOptionAsync("1990");
        // 5 March 1990 printed with the French long date pattern gives lundi 5 mars 1990.
        await Assertions.Expect(page.Locator("#inputs-date-value")).ToHaveTextAsync("lundi 5 mars 1990");
    }

    /// <summary>
    /// A PNG drawn by the browser's canvas
    /// </summary>
    private static async Task<FilePayload> PngAsync(IPage page, string name, int width, int height) => new()
    {
        Name = name,
        MimeType = "image/png",
        Buffer = Convert.FromBase64String(await page.EvaluateAsync<string>(
            "([w, h]) => { const c = document.createElement('canvas'); c.width = w; c.height = h; c.getContext('2d').fillRect(0, 0, w / 2, h); return c.toDataURL('image/png').split(',')[1]; }",
            new[] { width, height })),
    };

    [Fact]
    public async Task InputFileUpload_ResizesTwoImages_AndGivesThemToBothCallbacks()
    {
        var page = await app.NewPageAsync("upload");
        // Both PNGs go in one selection with opposite orientations, 400 x 200 wide and 150 x 300
        // tall, each with its left half filled.
        await page.Locator("#upload input[type=file]").SetInputFilesAsync([await PngAsync(page, "large.png", 400, 200), await PngAsync(page, "haute.png", 150, 300)]);

        // The BrowserFileModel list: JPEG within MaxImgWidth x MaxImgHeight (100 x 100)
        var files = page.Locator("#upload-files li");
        await Assertions.Expect(files).ToHaveCountAsync(2);
        // The name and MIME type change to JPEG although PNGs were sent, so the resize also
        // re-encodes the picture.
        await Assertions.Expect(files.Nth(0)).ToContainTextAsync("large.jpeg (image/jpeg");
        await Assertions.Expect(files.Nth(1)).ToContainTextAsync("haute.jpeg (image/jpeg");
        // The multipart content, posted to the back end, which serves the pictures back
        var sent = page.Locator("#upload-attachments img");
        await Assertions.Expect(sent).ToHaveCountAsync(2);
        // Each tuple holds a locator and an index, alternating between the local preview and the
        // copy served back by the back end, so both copies of each file are measured.
        foreach (var (images, i) in new[] { (files.Locator("img"), 0), (sent, 0), (files.Locator("img"), 1), (sent, 1) })
        {
            // Scaling keeps the aspect ratio inside the 100 x 100 box: 400 x 200 divided by 4
            // gives 100 x 50, and 150 x 300 divided by 3 gives 50 x 100.
            int[] expected = i == 0 ? [100, 50] : [50, 100];
            Assert.Equal(expected, await images.Nth(i).EvaluateAsync<int[]>("async img => { await img.decode(); return [img.naturalWidth, img.naturalHeight]; }"));
        }
    }

    [Fact]
    public async Task InputFileUpload_RaisesErrorForAFileTooLarge()
    {
        var page = await app.NewPageAsync("upload");
        // 2 * 1024 * 1024 bytes is twice the 1 Mo limit in the expected message, and the rejected
        // file must not reach the list.
        await page.Locator("#upload input[type=file]").SetInputFilesAsync(new FilePayload { Name = "gros.pdf", MimeType = "application/pdf", Buffer = new byte[2 * 1024 * 1024] });
        await Assertions.Expect(page.Locator("#upload-error")).ToHaveTextAsync("La taille d'un fichier ne doit pas dépasser 1 Mo.");
        await Assertions.Expect(page.Locator("#upload-files li")).ToHaveCountAsync(0);
    }

    /// <summary>
    /// Opens the report page, clicks the button whose id names the modal and waits until the .modal
    /// inside the matching id-modal wrapper is visible, so callers interact only with a shown
    /// modal.
    /// </summary>
    private async Task<IPage> ModalAsync(string id)
    {
        var page = await app.NewPageAsync("report");
        await page.ClickAsync("#" + id);
        await Assertions.Expect(page.Locator($"#{id}-modal .modal")).ToBeVisibleAsync();
        return page;
    }

    private static async Task ExpectClosedWithMessageAsync(IPage page, string id, string message)
    {
        // The message is checked first, then the modal must be hidden, which shows that a
        // successful post closes it.
        await Assertions.Expect(page.Locator("#report-message")).ToHaveTextAsync(message);
        await Assertions.Expect(page.Locator($"#{id}-modal .modal")).ToBeHiddenAsync();
    }

    [Fact]
    public async Task BlockUserModal_PostsItsModel()
    {
        var page = await ModalAsync("block-user");
        await page.CheckAsync("#block-modal-confirm-report-member");
        await page.FillAsync("#block-user-modal textarea", "Insultes");
        await page.ClickAsync(".event-block-user");
        await ExpectClosedWithMessageAsync(page, "block-user", "bob est bloqué.");
        // The raw string is a regex whose braces are escaped to match literally; the JSON must
        // list Report before ReportReason as the back end logs it.
        await app.WaitForLogAsync("""Block user bob: \{"Report":true,"ReportReason":"Insultes"\}""");
    }

    [Fact]
    public async Task ReportUserModal_PostsItsModel()
    {
        var page = await ModalAsync("report-user");
        await page.FillAsync("#report-user-modal textarea", "Spam");
        await page.CheckAsync("#report-modal-confirm-block-member");
        await page.ClickAsync(".event-report-user");
        await ExpectClosedWithMessageAsync(page, "report-user", "bob est signalé.");
        // BlockDisabled appears as false in the posted model although the test never touches it.
        await app.WaitForLogAsync("""Report user bob: \{"Reason":"Spam","Block":true,"BlockDisabled":false\}""");
    }

    [Fact]
    public async Task ReportChannelModal_PostsItsModel()
    {
        var page = await ModalAsync("report-channel");
        await page.FillAsync("#report-channel-modal textarea", "Arnaque");
        await page.CheckAsync("#report-channel-modal-leave-and-remove");
        await page.ClickAsync(".event-report-channel");
        await ExpectClosedWithMessageAsync(page, "report-channel", "La conversation est signalée.");
        await app.WaitForLogAsync("""Report channel 7: \{"Reason":"Arnaque","LeaveAndRemove":true\}""");
    }

    [Fact]
    public async Task ReportModal_WithAnEmptyReason_ShowsTheRequiredMessage_AndStaysOpen()
    {
        var page = await ModalAsync("report-user");
        // Submitting with no reason must show the required-field message in #report-message and
        // leave the modal visible, unlike the three tests above, where the message comes as the
        // modal closes.
        await page.ClickAsync(".event-report-user");
        await Assertions.Expect(page.Locator("#report-message")).ToHaveTextAsync("Le champ Motif du signalement est obligatoire.");
        await Assertions.Expect(page.Locator("#report-user-modal .modal")).ToBeVisibleAsync();
    }
}
