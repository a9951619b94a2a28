/*
 * Renders a radio button for each value of the enum T that is not excluded. All buttons share one
 * name, so only one can be selected. Selecting a button assigns Value through its setter, which
 * raises ValueChanged only when the value differs. Extra unmatched attributes are copied onto
 * every input.
 */
using System.Linq.Expressions;
using ELDELIA.Blazor.Components.Services;
using ELDELIA.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components;

public class InputRadioEnum<T> : ComponentBase where T : Enum
{
	[Parameter]
	public EventCallback<T> ValueChanged { get; set; }

	[Parameter]
	public string GroupName { get; set; } = HelperService.GenerateUid();

	[Parameter(CaptureUnmatchedValues = true)]
	public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

	private T _Value;
	[Parameter]
	public T Value
	{
		get { return _Value; }
		set
		{
			// For example, selecting the member that is already selected leaves _Value unchanged
			// and fires no event.
			if (!EqualityComparer<T>.Default.Equals(_Value, value))
			{
				_Value = value;
				ValueChanged.InvokeAsync(value);
			}
		}
	}

	[Parameter]
	public IEnumerable<T>? Excluded { get; set; }

	private void OnSelectionChange(T value)
	{
		Value = value;
	}

	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		foreach (T value in Enum.GetValues(typeof(T)))
		{
			if (!(Excluded != null && Excluded.Contains(value)))
			{
				string uid = HelperService.GenerateUid();
				__builder.OpenElement(0, "div");
				__builder.AddAttribute(1, "class", "form-check");
				__builder.OpenElement(2, "input");
				__builder.AddAttribute(3, "class", "form-check-input");
				__builder.AddAttribute(4, "type", "radio");
				__builder.AddAttribute(5, "name", GroupName);
				__builder.AddAttribute(6, "id", uid);
				__builder.AddAttribute(7, "value", value);
				__builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnSelectionChange(value)));
				// When Value was never set it holds default(T), the enum's zero value, so a member
				// defined as zero starts checked.
				__builder.AddAttribute(9, "checked", Equals(value, Value));
				__builder.AddMultipleAttributes(10, AdditionalAttributes);
				__builder.CloseElement();
				__builder.AddMarkupContent(11, "\r\n                ");
				__builder.OpenElement(12, "label");
				__builder.AddAttribute(13, "class", "form-check-label");
				__builder.AddAttribute(14, "for", uid);
				// Falls back to the enum member's name when it has no display name.
				__builder.AddContent(15, value.GetDisplayAttribute()?.GetName() ?? value.ToString());
				__builder.CloseElement();
				__builder.CloseElement();
			}
		}
	}
}
