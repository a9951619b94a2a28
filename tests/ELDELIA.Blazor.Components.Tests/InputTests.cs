/*
 * Renders the enum-bound select, radio and checkbox inputs and the day/month/year date selector,
 * firing change events on the generated elements. Fruit gives each member a Display name, which
 * the inputs show as labels, and marks one member Obsolete. Values come back to the tests through
 * the ValueChanged or ValuesChanged callbacks, which the assertions then inspect.
 */
using AngleSharp.Dom;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components.Forms;

namespace ELDELIA.Blazor.Components.Tests;

public enum Fruit
{
    [Display(Name = "Pomme")] Apple,
    [Display(Name = "Poire")] Pear,
    /// <summary>
    /// Quince is absent from the select's options in the first test, although only Pear is excluded
    /// there, so Obsolete members are left out.
    /// </summary>
    [Obsolete, Display(Name = "Coing")] Quince,
    [Display(Name = "Prune")] Plum,
}

public class InputTests : AppTest
{
    private sealed class Basket
    {
        public Fruit? Fruit { get; set; }
    }

    [Fact]
    public void InputSelectEnum_lists_the_allowed_values_and_binds_the_choice()
    {
        var basket = new Basket { Fruit = Fruit.Apple };
        // The EditContext cascade and ValueExpression are supplied the way an enclosing form would
        // supply them, with the callback writing back into the basket.
        var cut = Render<InputSelectEnum<Fruit?>>(p => p
            .AddCascadingValue(new EditContext(basket))
            .Add(x => x.Excluded, [Fruit.Pear])
            .Add(x => x.Value, basket.Fruit)
            .Add(x => x.ValueChanged, v => basket.Fruit = v)
            .Add(x => x.ValueExpression, () => basket.Fruit));

        // The options are a blank first entry, then Pomme and Prune. Pear is excluded by parameter
        // and Quince by its Obsolete attribute.
        Assert.Equal(["", "Pomme", "Prune"], cut.FindAll("option").Select(o => o.TextContent));
        // Change takes the member name, not the display text, as the option value. The blank value
        // below writes null back.
        cut.Find("select").Change("Plum");
        Assert.Equal(Fruit.Plum, basket.Fruit);
        cut.Find("select").Change("");
        Assert.Null(basket.Fruit);
    }

    [Fact]
    public void InputRadioEnum_binds_the_checked_value()
    {
        var chosen = Fruit.Apple;
        var cut = Render<InputRadioEnum<Fruit>>(p => p
            .Add(x => x.Value, chosen)
            .Add(x => x.ValueChanged, v => chosen = v));

        // The radio is located through the display text of its wrapper, then its input is checked.
        var pear = cut.FindAll("div.form-check").Single(d => d.TextContent.Contains("Poire")).QuerySelector("input")!;
        pear.Change(true);

        Assert.Equal(Fruit.Pear, chosen);
        // After the re-render exactly one input carries the checked attribute, and its value is
        // the member name.
        Assert.True(cut.FindAll("input").Single(i => i.HasAttribute("checked")).GetAttribute("value") == "Pear");
    }

    [Fact]
    public void InputCheckboxEnum_adds_and_removes_the_checked_values()
    {
        var chosen = new List<Fruit> { Fruit.Apple };
        List<Fruit>? raised = null;
        var cut = Render<InputCheckboxEnum<Fruit>>(p => p
            .Add(x => x.Values, chosen)
            .Add(x => x.ValuesChanged, v => raised = v));
        IElement Box(string text) => cut.FindAll("div.form-check").Single(d => d.TextContent.Contains(text)).QuerySelector("input")!;

        // Checking Plum and then unchecking Apple leaves only Plum. Each change raises the full
        // list, so raised holds the state after both changes.
        Box("Prune").Change(true);
        Box("Pomme").Change(false);

        Assert.Equal([Fruit.Plum], raised);
    }

    [Fact]
    public void InputSelectDate_gives_a_date_only_when_the_day_exists()
    {
        DateTime? date = null;
        var cut = Render<InputSelectDate>(p => p.Add(x => x.ValueChanged, v => date = v));
        void Pick(int select, string value) => cut.FindAll("select")[select].Change(value);

        // Pick indexes the selects as day, month and year, as the values 29, 2 and 2024 show.
        Pick(0, "29");
        Pick(1, "2");
        Pick(2, "2024");
        Assert.Equal(new DateTime(2024, 2, 29), date);

        // The raised date is fed back as Value so the next change starts from it. The 29th of
        // February does not exist in 2023, so the component raises null.
        cut.Render(p => p.Add(x => x.Value, date));
        Pick(2, "2023");
        Assert.Null(date);
    }
}
