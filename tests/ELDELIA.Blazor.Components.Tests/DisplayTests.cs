/*
 * Renders the display components (Spinner, Avatar, UserItem, ErrorUnknown, Label, Password) with
 * bUnit and checks their markup, inline styles, click handling and bindings. These components make
 * no HTTP calls. Expected texts come from French resources or from the Display names of model
 * properties, under the fr-FR culture that AppTest sets.
 */
using System.ComponentModel.DataAnnotations;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Models.Enums;
using ELDELIA.Blazor.Components.Resources;
using Microsoft.AspNetCore.Components.Forms;

namespace ELDELIA.Blazor.Components.Tests;

public class DisplayTests : AppTest
{
    [Fact]
    public void Spinner_joins_its_classes_with_those_of_its_type()
    {
        // The passed classes already contain spinner-grow, which the GrowSM type also uses. The
        // expected class list keeps it once and then adds spinner-grow-sm.
        var cut = Render<Spinner>(p => p.Add(x => x.Type, SpinnerType.GrowSM).Add(x => x.CssClass, "me-1 spinner-grow"));

        var div = cut.Find("div[role=status]");
        Assert.Equal("me-1 spinner-grow spinner-grow-sm", div.ClassName);
        Assert.Equal(SpinnerResx.Loading, div.TextContent);
    }

    /// <summary>
    /// For size 100 the badge is 19px placed at 6% from the bottom. For size 40 it is 13px placed
    /// at 3%. The right offset stays at 6% in both cases.
    /// </summary>
    [Theory]
    [InlineData(100, "width:19px; height:19px; bottom:6%; right:6%; background:red;")]
    [InlineData(40, "width:13px; height:13px; bottom:3%; right:6%; background:red;")]
    public void Avatar_sizes_its_status_badge(int size, string statusStyle)
    {
        var cut = Render<Avatar>(p => p
            .Add(x => x.Size, size)
            .Add(x => x.BadgeColor, "red")
            .AddChildContent("AB"));

        // The font size is half the avatar size, using integer division: 100 gives 50px and 40
        // gives 20px.
        Assert.StartsWith($"width:{size}px; height:{size}px; font-size:{size / 2}px;", cut.Find(".avatar").GetAttribute("style"));
        Assert.Equal("AB", cut.Find(".avatar .content").TextContent);
        Assert.Equal(statusStyle, cut.Find(".status").GetAttribute("style"));
    }

    [Fact]
    public void UserItem_raises_OnClick_from_its_center_but_not_from_its_right_slot()
    {
        var clicks = 0;
        var cut = Render<UserItem>(p => p
            .Add(x => x.CssListGroupItemAction, true)
            .Add(x => x.OnClick, () => clicks++)
            .Add(x => x.ChildContentCenter, "<b id=\"name\">Alice</b>")
            .Add(x => x.ChildContentRight, "<button id=\"menu\">...</button>"));

        cut.Find("#name").Click();

        // Clicking the right slot throws MissingEventHandlerException, which shows that no click
        // handler is bound there. The counter therefore stays at 1.
        Assert.Throws<MissingEventHandlerException>(() => cut.Find("#menu").Click());
        Assert.Equal(1, clicks);
        Assert.Contains("cursor-pointer", cut.Find(".item").ClassName);
        Assert.Contains("list-group-item-action", cut.Find(".list-group-item").ClassName);
    }

    [Fact]
    public void ErrorUnknown_reloads_the_home_page()
    {
        // ForceLoad is left at its default, which renders a reload button instead of a link.
        var cut = Render<ErrorUnknown>(p => p.Add(x => x.Url, "/accueil"));

        Assert.Equal(ErrorUnknownResx.Title, cut.Find("h3").TextContent);
        cut.Find("button").Click();

        Assert.Equal("http://localhost/accueil", Navigation.Uri);
    }

    [Fact]
    public void ErrorUnknown_without_reload_links_to_the_home_page()
    {
        // With ForceLoad false the component renders a plain link to Url and no button.
        var cut = Render<ErrorUnknown>(p => p.Add(x => x.Url, "/accueil").Add(x => x.ForceLoad, false));

        Assert.Equal("/accueil", cut.Find("a").GetAttribute("href"));
        Assert.Empty(cut.FindAll("button"));
    }

    [Fact]
    public void Label_shows_the_display_name_of_its_property()
    {
        var model = new SignInModel();
        var cut = Render<Label>(p => p
            .Add(x => x.For, () => model.RememberMe)
            .AddUnmatched("class", "form-check-label"));

        var label = cut.Find("label");
        Assert.Equal("RememberMe", label.GetAttribute("for"));
        // The label shows the property's Display name, while the for attribute uses the bare
        // property name.
        Assert.Equal("Se souvenir de moi", label.TextContent);
        // The unmatched class attribute is passed through to the label as its only class.
        Assert.Equal("form-check-label", label.ClassName);

        var note = new NoteModel();
        // NoteModel.Text has no Display attribute of its own. Its name "Note" comes from
        // NoteMetadata through MetadataType.
        Assert.Equal("Note", Render<Label>(p => p.Add(x => x.For, () => note.Text)).Find("label").TextContent);
    }

    [MetadataType(typeof(NoteMetadata))]
    private class NoteModel
    {
        public string Text { get; set; } = string.Empty;
    }

    private class NoteMetadata
    {
        [Display(Name = "Note")]
        public string Text { get; set; } = string.Empty;
    }

    [Fact]
    public void Password_binds_both_fields_to_its_model()
    {
        var model = new PasswordModel();
        // The EditContext is supplied as a cascading value, which the inner inputs need in order
        // to bind and validate.
        var cut = Render<Password>(p => p.AddCascadingValue(new EditContext(model)).Add(x => x.Model, model));

        cut.Find("#Password").Change("Secret1!");
        cut.Find("#PasswordConfirm").Change("Secret2!");

        // The two fields must bind separately, even when their values differ.
        Assert.Equal(("Secret1!", "Secret2!"), (model.Password, model.PasswordConfirm));
        // Expects exactly two labels, showing the fr-FR display names of Password and
        // PasswordConfirm.
        Assert.Equal(["Mot de passe", "Confirmation mot de passe"], cut.FindAll("label").Select(l => l.TextContent));
    }
}
