/*
 * Renders a checkbox with the "form-check" classes for each value of the enum T that is not
 * excluded and has display text. Each checked box matches an entry in Values. Checking or
 * unchecking a box edits the bound list in place and raises ValuesChanged only when the list
 * actually changed.
 */
using System.Linq.Expressions;
using ELDELIA.Blazor.Components.Services;
using ELDELIA.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components;

public class InputCheckboxEnum<T> : ComponentBase where T : Enum
{
	[Parameter]
	public EventCallback<List<T>> ValuesChanged { get; set; }

	private List<T> _Values = new List<T>();
	[Parameter]
	public List<T> Values
	{
		get { return _Values; }
		set
		{
			// This is a reference comparison: assigning a different list raises ValuesChanged,
			// while assigning the same list instance again does not.
			if (_Values != value)
			{
				_Values = value;
				ValuesChanged.InvokeAsync(value);
			}
		}
	}

	[Parameter]
	public Func<T, string?> DisplayFunc { get; set; } = t => t.GetDisplayAttribute()?.GetName();

	[Parameter]
	public IEnumerable<T>? Excluded { get; set; }

	[Parameter]
	public bool Disabled { get; set; }

	private void OnSelectionChange(T value, ChangeEventArgs e)
	{
		// A change event with a null value counts as unchecked.
		var isChecked = e.Value != null ? (bool)e.Value : false;
		var changed = false;
		if (isChecked)
		{
			// Checking a value that is already in the list adds no duplicate and leaves changed
			// false.
			if (!Values.Contains(value))
			{
				Values.Add(value);
				changed = true;
			}
		}
		else
		{
			// List.Remove returns false when the value was absent, so unchecking a value that was
			// not listed raises no event.
			changed = Values.Remove(value);
		}
		if (changed)
		{
			ValuesChanged.InvokeAsync(Values);
		}
	}

	private string? GetText(T value)
	{
		return DisplayFunc.Invoke(value);
	}

	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		foreach (T value in Enum.GetValues(typeof(T)))
		{
			if (!(Excluded != null && Excluded.Contains(value)))
			{
				var title = GetText(value);
				if (title != null)
				{
					// A fresh id for each checkbox ties the label's for attribute to its input.
					string uid = HelperService.GenerateUid();
					__builder.OpenElement(0, "div");
					__builder.AddAttribute(1, "class", "form-check");
					__builder.OpenElement(2, "input");
					__builder.AddAttribute(3, "class", "form-check-input");
					__builder.AddAttribute(4, "type", "checkbox");
					__builder.AddAttribute(5, "id", uid);
					__builder.AddAttribute(6, "value", value);
					// The lambda captures this iteration's value, so each box reports the enum
					// member it was rendered for.
					__builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnSelectionChange(value, e)));
					__builder.AddAttribute(8, "checked", Values.Contains(value));
					__builder.AddAttribute(9, "disabled", Disabled);
					__builder.CloseElement();
					__builder.AddMarkupContent(10, "\r\n                    ");
					__builder.OpenElement(11, "label");
					__builder.AddAttribute(12, "class", "form-check-label");
					__builder.AddAttribute(13, "for", uid);
					__builder.AddContent(14, title);
					__builder.CloseElement();
					__builder.CloseElement();
				}
			}
		}
	}
}
