/*
 * Renders a label element for a model member picked by a lambda. The for attribute gets the member
 * name, and the text comes from a DisplayAttribute found on the member or else on a MetadataType
 * class, resolved through its resource type when one is set. Unmatched attributes pass through to
 * the element.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;

namespace ELDELIA.Blazor.Components
{
    public class Label : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "label");
            // For is required: a null For makes GetMemberInfo throw during rendering.
            __builder.AddAttribute(1, "for", GetMemberInfo(For!)?.Name ?? string.Empty);
            __builder.AddMultipleAttributes(2, AdditionalAttributes);
            __builder.AddContent(3, GetDisplayName(For!));
            __builder.CloseElement();
        }

        [Parameter]
        public Expression<Func<object>>? For { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object>? AdditionalAttributes { get; set; }

        private static MemberInfo? GetMemberInfo<T>(Expression<Func<T>> func)
        {
            if (func is null)
                throw new ArgumentNullException(nameof(func));

            MemberInfo? memberInfo = null;
            // A lambda like () => model.Name gives the member directly; a body that is neither a
            // member access nor a conversion leaves the result null.
            if (func.Body is MemberExpression memberExpression)
                memberInfo = memberExpression.Member;
            else if (func.Body is UnaryExpression unaryExpression)
            {
                //  It is necessary to get the member this way because convert an expression's member type to be an object causes a UnaryExpression
                var operandProperty = unaryExpression?.Operand.GetType().GetProperty("Member");
                // Read by reflection, so an operand with no Member property, such as a constant,
                // also gives null.
                if (operandProperty is not null)
                    memberInfo = (MemberInfo?)operandProperty.GetValue(unaryExpression?.Operand);
            }
            return memberInfo;
        }

        private static string GetDisplayName<T>(Expression<Func<T>> func)
        {
            if (func is null)
                throw new ArgumentNullException(nameof(func));

            DisplayAttribute? displayAttribute = null;
            // Same lookup as the for attribute, so the text and the attribute always refer to the
            // same member.
            var memberInfo = GetMemberInfo(func);
            if (memberInfo is not null)
            {
                //  Find the DisplayAttribute at the property
                displayAttribute = memberInfo.GetCustomAttribute(typeof(DisplayAttribute), true) as DisplayAttribute;

                //  Find the DataAnnotation
                if (displayAttribute is null && memberInfo.DeclaringType?.GetCustomAttribute(typeof(MetadataTypeAttribute), true) is MetadataTypeAttribute metaData)
                {
                    // Properties of the metadata class are matched by name only, taking the first
                    // match.
                    var memberMetaInfo = metaData.MetadataClassType.GetProperties()
                                                                   .ToList()
                                                                   .Where(p => p.Name == memberInfo.Name)
                                                                   .FirstOrDefault();
                    //  Find the DisplayAttribute at the class metadata's property
                    if (memberMetaInfo is not null)
                    {
                        displayAttribute = memberMetaInfo.GetCustomAttribute(typeof(DisplayAttribute)) as DisplayAttribute;
                    }
                }
            }

            // Without a resource type the text is the attribute's Name, then the member name: a
            // property BirthDate with no attribute shows "BirthDate".
            string result = string.Empty;
            // With a ResourceType the Name is a resource key looked up in the current UI culture;
            // a missing key gives null, turned into an empty string on return.
            if (displayAttribute?.ResourceType is not null)
            {
                var resourceManager = new System.Resources.ResourceManager(displayAttribute.ResourceType);
                result = resourceManager.GetString(displayAttribute?.Name ?? string.Empty, System.Globalization.CultureInfo.CurrentUICulture)!;
            }
            else
                result = displayAttribute?.Name ?? memberInfo?.Name ?? string.Empty;
            return result ?? string.Empty;
        }
    }
}
