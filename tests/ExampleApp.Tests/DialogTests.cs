/*
 * Exercises the dialogs page in a browser: the modal, its confirm variants and the offcanvas
 * panel. Each test clicks page buttons by id and reads the effects from text the page writes into
 * result and event elements. Each callback appends a word there, so one expected string checks
 * both the number and the order of show and hide events. Shown finds a named button only inside
 * the open modal.
 */
namespace ExampleApp.Tests;

[Collection(nameof(ExampleAppFixture))]
public class DialogTests(ExampleAppFixture app)
{
    /// <summary>
    /// Matching by role and exact accessible name inside .modal.show ignores buttons of dialogs
    /// that are not open.
    /// </summary>
    private static ILocator Shown(IPage page, string name) =>
        page.Locator(".modal.show").GetByRole(AriaRole.Button, new() { Name = name, Exact = true });

    [Fact]
    public async Task Modal_ShowsHidesAndTogglesWithItsClassesAndCallbacks()
    {
        var page = await app.NewPageAsync("dialogs");
        await page.ClickAsync("#modal-show");
        // The dialog element carries all the centring, size, fullscreen and scrolling classes set
        // on the modal.
        await Assertions.Expect(page.Locator(".modal.show .modal-dialog")).ToHaveClassAsync("modal-dialog modal-dialog-centered modal-lg modal-fullscreen-sm-down modal-dialog-scrollable");
        // Each show adds two words and each hide two more, in call order.
        await Assertions.Expect(page.Locator("#modal-events")).ToHaveTextAsync("ouverture ouverte");
        await page.ClickAsync("#modal-hide");
        await Assertions.Expect(page.Locator("#modal-events")).ToHaveTextAsync("ouverture ouverte fermeture fermée");

        await page.ClickAsync("#modal-toggle");
        await Assertions.Expect(page.Locator("#modal-events")).ToHaveTextAsync("ouverture ouverte fermeture fermée ouverture ouverte");
        // A toggle inside the open modal closes it, adding the fourth pair of words.
        await page.ClickAsync("#modal-toggle-inside");
        await Assertions.Expect(page.Locator("#modal-events")).ToHaveTextAsync("ouverture ouverte fermeture fermée ouverture ouverte fermeture fermée");
        await Assertions.Expect(page.Locator(".modal.show")).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task ModalConfirm_AnswersYesOrNo()
    {
        var page = await app.NewPageAsync("dialogs");
        await page.ClickAsync("#confirm-show");
        await Shown(page, "Oui").ClickAsync();
        await Assertions.Expect(page.Locator("#confirm-result")).ToHaveTextAsync("oui");
        await Assertions.Expect(page.Locator(".modal.show")).ToHaveCountAsync(0);

        await page.ClickAsync("#confirm-show");
        await Shown(page, "Non").ClickAsync();
        await Assertions.Expect(page.Locator("#confirm-result")).ToHaveTextAsync("non");
        await Assertions.Expect(page.Locator(".modal.show")).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task ModalConfirmSync_AwaitsTheAnswer()
    {
        var page = await app.NewPageAsync("dialogs");
        await page.ClickAsync("#confirm-sync-show");
        await Assertions.Expect(page.Locator(".modal.show .modal-body")).ToHaveTextAsync("Envoyer le message maintenant ?");
        // While the dialog is open, the awaited answer is still pending, so the result reads en
        // attente.
        await Assertions.Expect(page.Locator("#confirm-sync-result")).ToHaveTextAsync("en attente");
        await Shown(page, "Oui").ClickAsync();
        await Assertions.Expect(page.Locator("#confirm-sync-result")).ToHaveTextAsync("oui");
        await Assertions.Expect(page.Locator(".modal.show")).ToHaveCountAsync(0);

        await page.ClickAsync("#confirm-sync-show");
        await Shown(page, "Non").ClickAsync();
        await Assertions.Expect(page.Locator("#confirm-sync-result")).ToHaveTextAsync("non");
    }

    [Fact]
    public async Task ModalFormConfirm_StaysOpenOnAnEmptyRequiredField()
    {
        var page = await app.NewPageAsync("dialogs");
        await page.ClickAsync("#form-confirm-show");
        await Shown(page, "Oui").ClickAsync();
        // Oui with the required title blank keeps the modal open and shows the validation message.
        await Assertions.Expect(page.Locator(".modal.show .validation-errors")).ToHaveTextAsync("Le titre est obligatoire.");

        await page.FillAsync(".modal.show #note-title", "Courses");
        // Blurring the field revalidates it, so the message clears before confirming.
        await page.Locator(".modal.show #note-title").BlurAsync();
        await Assertions.Expect(page.Locator(".modal.show .validation-errors")).ToHaveCountAsync(0);
        await Shown(page, "Oui").ClickAsync();
        // The confirmed title is written back to the page.
        await Assertions.Expect(page.Locator("#form-confirm-result")).ToHaveTextAsync("Courses");
        await Assertions.Expect(page.Locator(".modal.show")).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task Offcanvas_ShowsAtItsPlacementWithItsCallbacks()
    {
        var page = await app.NewPageAsync("dialogs");
        await page.ClickAsync("#offcanvas-show");
        // The end placement gives the panel the offcanvas-end class.
        await Assertions.Expect(page.Locator(".offcanvas.offcanvas-end.show")).ToBeVisibleAsync();
        await Assertions.Expect(page.Locator("#offcanvas-events")).ToHaveTextAsync("ouverture ouvert");
        await page.ClickAsync("#offcanvas-hide");
        await Assertions.Expect(page.Locator("#offcanvas-events")).ToHaveTextAsync("ouverture ouvert fermeture fermé");
        await Assertions.Expect(page.Locator(".offcanvas")).ToBeHiddenAsync();
    }

    [Fact]
    public async Task Offcanvas_ClosesWithTheBrowsersBackButton()
    {
        var page = await app.NewPageAsync("dialogs");
        await page.ClickAsync("#offcanvas-show");
        await Assertions.Expect(page.Locator("#offcanvas-events")).ToHaveTextAsync("ouverture ouvert");
        // Back closes the panel and raises the closing callbacks.
        await page.GoBackAsync();
        await Assertions.Expect(page.Locator("#offcanvas-events")).ToHaveTextAsync("ouverture ouvert fermeture fermé");
        await Assertions.Expect(page.Locator(".offcanvas")).ToBeHiddenAsync();
        // The address still ends with /dialogs, so the back step only closed the panel and did not
        // leave the page.
        Assert.EndsWith("/dialogs", page.Url);
    }
}
