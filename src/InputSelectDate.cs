/*
 * Edits a nullable date through three select lists for day, month and year, and reports a date
 * only when all three are chosen and form a real calendar date. OnParametersSet copies an incoming
 * Value into the three parts. Each change handler stores its part and calls OnValueChangedAsync.
 * _Date remembers the last value seen or sent, so partial selections survive re-renders.
 */
using ELDELIA.Blazor.Components.Models.Attributes;
using ELDELIA.Blazor.Components.Resources;
using ELDELIA.Blazor.Components.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace ELDELIA.Blazor.Components
{
    public class InputSelectDate : ComponentBase
    {
        private int? _Day;
        private int? _Month;
        private int? _Year;
        private DateTime? _Date;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "row g-1");
            // Each AddSelect call uses 14 sequence numbers, so the blocks start at 2, 17 and 32
            // with the whitespace at 16 and 31; days and months show two digits, e.g. 5 as "05".
            AddSelect(__builder, 2, "form-select", InputSelectDateResx.Day, _Day,
                      async value => { _Day = value; await OnValueChangedAsync(); },
                      Enumerable.Range(1, 31), "00");
            __builder.AddMarkupContent(16, "\r\n    ");
            AddSelect(__builder, 17, "form-select col", InputSelectDateResx.Month, _Month,
                      async value => { _Month = value; await OnValueChangedAsync(); },
                      Enumerable.Range(1, 12), "00");
            __builder.AddMarkupContent(31, "\r\n    ");
            AddSelect(__builder, 32, "form-select col", InputSelectDateResx.Year, _Year,
                      async value => { _Year = value; await OnValueChangedAsync(); },
                      GetYears(), null);
            __builder.CloseElement();
        }

        /// <summary>
        /// Variant that applies the plain "form-select" class.
        /// </summary>
        private void AddSelect(RenderTreeBuilder builder, int sequence, string label, int? value, Func<int?, Task> setter, IEnumerable<int> options, string? format)
            => AddSelect(builder, sequence, "form-select", label, value, setter, options, format);

        private void AddSelect(RenderTreeBuilder builder, int sequence, string cssClass, string label, int? value, Func<int?, Task> setter, IEnumerable<int> options, string? format)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col");
            builder.OpenElement(sequence + 2, "select");
            builder.AddAttribute(sequence + 3, "class", cssClass);
            builder.AddAttribute(sequence + 4, "aria-label", label);
            // A false Disabled leaves the attribute out of the rendered select.
            builder.AddAttribute(sequence + 5, "disabled", Disabled);
            builder.AddAttribute(sequence + 6, "value", BindConverter.FormatValue(value));
            // The binder converts the chosen option's value to int? and hands it to the setter, so
            // the placeholder's empty value arrives as null.
            builder.AddAttribute(sequence + 7, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(sequence + 8, "option");
            // The placeholder has an empty value and shows the label, so an unchosen part reads as
            // null.
            builder.AddAttribute(sequence + 9, "value");
            builder.AddContent(sequence + 10, label);
            builder.CloseElement();
            foreach (var option in options)
            {
                builder.OpenElement(sequence + 11, "option");
                builder.AddAttribute(sequence + 12, "value", option);
                builder.AddContent(sequence + 13, format is null ? option.ToString() : option.ToString(format));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private IEnumerable<int> GetYears()
        {
            // Years run from MaxYear down to MinYear; with the defaults that is 121 years ending
            // at the current one, and a MinYear above MaxYear yields no years.
            for (int i = MaxYear; i >= MinYear; i--)
                yield return i;
        }

        [Parameter]
        public int MinYear { get; set; } = DateTime.Today.Year - 120;

        [Parameter]
        public int MaxYear { get; set; } = DateTime.Today.Year;

        [Parameter]
        public EventCallback<DateTime?> ValueChanged { get; set; }

        [Parameter]
        public DateTime? Value { get; set; } = null;

        [Parameter]
        public bool Disabled { get; set; }

        protected override void OnParametersSet()
        {
            // Parts are overwritten only when Value differs from _Date, so a re-render with the
            // same Value keeps a half-finished selection; a null Value clears all three.
            if (_Date != Value)
            {
                _Date = Value;
                _Day = Value?.Day;
                _Month = Value?.Month;
                _Year = Value?.Year;
            }
        }

        private async Task OnValueChangedAsync()
        {
            DateTime? newValue = null;
            // Day 31 with month 2 throws in the DateTime constructor and is caught, so an
            // impossible combination reports null just like an incomplete one.
            if (_Day.HasValue && _Month.HasValue && _Year.HasValue)
            {
                try
                {
                    newValue = new DateTime(_Year.Value, _Month.Value, _Day.Value);
                }
                catch
                {
                    newValue = null;
                }
            }

            // The event fires only on a change, and _Date is updated first so the Value returned
            // by the parent matches it; choosing 31 and 2 thus reports null while the three
            // selects keep their choices.
            if (newValue != Value)
            {
                _Date = newValue;
                await ValueChanged.InvokeAsync(newValue);
            }
        }
    }
}
