/*
 * Form input that renders a select listing an enum's values and binds the chosen option back to
 * the bound value. Nullable enum types get a leading empty option, and values in Excluded or
 * marked obsolete are left out. Option text is the DisplayAttribute name when present, else the
 * value name. A change writes the option's string through CurrentValueAsString, which InputBase
 * parses with TryParseValueFromString.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;

namespace ELDELIA.Blazor.Components
{
    public class InputSelectEnum<TEnum> : InputBase<TEnum>
    {
        /// <summary>
        /// Optional. Specifies items to be excluded when rendering the select element.
        /// </summary>
        [Parameter]
        public IEnumerable<TEnum>? Excluded { get; set; }


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "select");
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.AddAttribute(2, "class", CssClass);
            builder.AddAttribute(3, "value", BindConverter.FormatValue(CurrentValueAsString));
            // Binding through CurrentValueAsString sends each selection through parsing and
            // validation.
            builder.AddAttribute(4, "onchange", EventCallback.Factory.CreateBinder<string?>(this, value => CurrentValueAsString = value, CurrentValueAsString ?? string.Empty, default!));
            // For a nullable enum such as Color?, this yields Color. For a plain enum it is null,
            // and TEnum itself is listed.
            Type? underlyingType = Nullable.GetUnderlyingType(typeof(TEnum));
            Type enumType = underlyingType ?? typeof(TEnum);

            if (underlyingType is not null)
            {
                // Exists nullable types
                AddOption(builder, default);
            }

            foreach (var value in Enum.GetValues(enumType))
                if (!(Excluded?.Contains((TEnum)value) ?? false))
                {
                    if (!IsObsolete((TEnum)value))
                        AddOption(builder, (TEnum)value);
                }

            builder.CloseElement();
        }


        protected override bool TryParseValueFromString(string? value,
            [MaybeNullWhen(returnValue: false)] out TEnum result,
            [NotNullWhen(returnValue: false)] out string? validationErrorMessage)
        {
            if (BindConverter.TryConvertTo<TEnum>(value, CultureInfo.CurrentCulture, out var parsedValue))
            {
                result = parsedValue;
                validationErrorMessage = string.Empty;
                return true;
            }
            else if (string.IsNullOrEmpty(value) && Nullable.GetUnderlyingType(typeof(TEnum)) is not null)
            {
                result = default;
                validationErrorMessage = string.Empty;
                return true;
            }
            else
            {
                result = default;
                validationErrorMessage = $"The {FieldIdentifier.FieldName} field is not valid.";
                return false;
            }
        }


        private static void AddOption(RenderTreeBuilder builder, TEnum? value)
        {
            builder.OpenElement(5, "option");
            // A null value becomes an empty option value, matching the empty string that parsing
            // accepts.
            builder.AddAttribute(6, "value", value?.ToString() ?? string.Empty);
            builder.AddContent(7, GetDisplayName(value!));
            builder.CloseElement();
        }

        /// <summary>
        /// Looks up the enum member by its name and uses its DisplayAttribute name, or an empty
        /// string if that name is null. With no attribute it uses the value name.
        /// </summary>
        private static string GetDisplayName(TEnum value) =>
            value?.GetType().GetMember(value?.ToString() ?? string.Empty)[0].GetCustomAttribute<DisplayAttribute>() is DisplayAttribute attribute ? attribute.GetName() ?? string.Empty : value?.ToString() ?? string.Empty;

        /// <summary>
        /// A missing field of that name yields null and counts as not obsolete.
        /// </summary>
        private static bool IsObsolete(TEnum value) =>
            value?.GetType().GetField(value?.ToString() ?? string.Empty)?.GetCustomAttributes(typeof(ObsoleteAttribute), false) is ObsoleteAttribute[] attributes && attributes.Length > 0;
    }
}
