using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Reflection;
using ELDELIA.Blazor.Components.Models;

namespace ELDELIA.Blazor.Components
{
    /// <summary>
    /// Represents a generic form component that handles form submission, validation, and error display.
    /// </summary>
    /// <typeparam name="T">The type of the model used in the form.</typeparam>
    /// <remarks>
    /// This component can be used with any model type and provides functionalities for form validation, error display, and submission events.
    /// </remarks>
    public class Form<T> : ComponentBase
    {
        /// <summary>
        /// Stores the reference to the current model instance.
        /// </summary>
        private T _Model = default!;

        /// <summary>
        /// Represents the edit context for the form, which manages changes and validation.
        /// </summary>
        private EditContext _EditContext = default!;

        /// <summary>
        /// Holds the validation messages associated with the form.
        /// </summary>
        private ValidationMessageStore _MessageStore = default!;

        /// <summary>
        /// Event callback triggered when form is submitted and validation succeeds.
        /// </summary>
        [Parameter] public EventCallback OnValidSubmit { get; set; }

        /// <summary>
        /// Event callback triggered when form is submitted but validation fails.
        /// </summary>
        [Parameter] public EventCallback OnInvalidSubmit { get; set; }

        /// <summary>
        /// Content to be displayed within the form.
        /// </summary>
        [Parameter] public RenderFragment<T>? Content { get; set; }

        /// <summary>
        /// Footer content to be displayed within the form.
        /// </summary>
        [Parameter] public RenderFragment<T>? Footer { get; set; }

        /// <summary>
        /// Gets or sets the model instance for the form. Resets the form if model changes.
        /// </summary>
        [Parameter]
        public T Model
        {
            get => _Model;
            set
            {
                if ((object?)_Model != (object?)value)
                {
                    _Model = value;
                    Reset();
                }
            }
        }

        /// <summary>
        /// Name of the form.
        /// </summary>
        [Parameter] public string? FormName { get; set; }

        /// <summary>
        /// Determines if a validation summary should be displayed on form submission errors.
        /// </summary>
        [Parameter] public bool ValidationSummaryEnabled { get; set; } = true;

        /// <summary>
        /// Additional attributes that can be set on the form.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object> AdditionalAttributes { get; set; } = default!;

        /// <summary>
        /// Renders the edit form with data annotations validation, content, optional summary and footer.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "EditContext", _EditContext);
            builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            builder.AddComponentParameter(3, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, OnInvalidSubmit));
            builder.AddComponentParameter(4, "FormName", FormName);
            builder.AddMultipleAttributes(5, AdditionalAttributes);
            builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => content =>
            {
                content.OpenComponent<DataAnnotationsValidator>(7);
                content.CloseComponent();

                if (Content != null)
                {
                    content.AddContent(8, Content(Model));
                }

                if (ValidationSummaryEnabled)
                {
                    content.OpenComponent<ValidationSummary>(9);
                    content.CloseComponent();
                }

                if (Footer != null)
                {
                    content.AddContent(10, Footer(Model));
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Validates the form against the defined validation rules.
        /// </summary>
        /// <returns>True if form is valid, otherwise false.</returns>
        public bool Validate()
        {
            return _EditContext?.Validate() ?? false;
        }

        /// <summary>
        /// Resets the form state, clearing validation messages and any changes.
        /// </summary>
        public void Reset()
        {
            if (Model is not null)
            {
                _EditContext = new EditContext(Model);

                _MessageStore = new ValidationMessageStore(_EditContext);
                _EditContext.OnValidationRequested += (s, e) =>
                {
                    _MessageStore.Clear();
                };
                _EditContext.OnFieldChanged += (s, e) =>
                {
                    _MessageStore.Clear(e.FieldIdentifier);
                };
            }
        }

        /// <summary>
        /// Displays error messages on the form fields.
        /// </summary>
        /// <param name="errors">Dictionary of field errors where the key is the field name and value is a list of error messages.</param>
        public void DisplayErrors(Dictionary<string, List<string>> errors)
        {
            if (_MessageStore is not null && _EditContext is not null)
            {
                foreach (var error in errors)
                {
                    _MessageStore.Add(_EditContext.Field(error.Key), error.Value);
                }

                _EditContext.NotifyValidationStateChanged();
            }
        }

        /// <summary>
        /// Displays error messages on the form fields.
        /// </summary>
        /// <param name="errors">Dictionary of field errors where the key is the field name and value is the error message.</param>
        public void DisplayErrors(Dictionary<string, string> errors)
        {
            if (_MessageStore is not null && _EditContext is not null)
            {
                foreach (var error in errors)
                {
                    _MessageStore.Add(_EditContext.Field(error.Key), error.Value);
                }

                _EditContext.NotifyValidationStateChanged();
            }
        }

        /// <summary>
        /// Displays an error message for a specific field on the form.
        /// </summary>
        /// <param name="key">Name of the field to display the error for.</param>
        /// <param name="message">Error message to be displayed.</param>
        public void DisplayErrors(string key, string message)
        {
            DisplayErrors(new Dictionary<string, string>() { { key, message } });
        }

        /// <summary>
        /// Displays a general error message on the form.
        /// </summary>
        /// <param name="message">The error message to display.</param>
        public void DisplayErrors(string message)
        {
            DisplayErrors(string.Empty, message);
        }

        /// <summary>
        /// Displays an error message from an exception on the form.
        /// </summary>
        /// <param name="ex">The exception whose message will be displayed.</param>
        public void DisplayErrors(System.Exception ex)
        {
            var messages = GetAllException(ex, true).Select(d => d.Message).Distinct().ToList();
            DisplayErrors(new Dictionary<string, List<string>> { { "", messages } });
        }

        /// <summary>
        /// Displays identity validation errors on the form.
        /// </summary>
        /// <param name="result">The identity result model containing errors to be displayed.</param>
        public void DisplayErrors(IdentityResultModel result)
        {
            if (result is null) throw new ArgumentNullException(nameof(result));
            if (!result.Succeeded && result.Errors.Any())
            {
                var fields = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(d => d.Name).ToList();

                foreach (var error in result.Errors)
                {
                    string key = string.Empty;

                    var firstField = fields.Where(p => error.Code.Equals(p, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (firstField is not null)
                    {
                        key = firstField;
                    }
                    else
                    {
                        var _fields = fields.Where(p => error.Code.Contains(p, StringComparison.InvariantCultureIgnoreCase)).ToList();
                        if (_fields.Any())
                        {
                            key = _fields.First();
                        }
                    }

                    DisplayErrors(key, error.Description);
                }
            }
        }

        /// <summary>
        /// Clears all error messages and validation states from the form.
        /// </summary>
        public void ClearErrors()
        {
            _MessageStore?.Clear();
            _EditContext?.NotifyValidationStateChanged();
        }

        /// <summary>
        /// Retrieves all exceptions in the chain of inner exceptions.
        /// </summary>
        /// <param name="ex">The initial exception.</param>
        /// <param name="excludeSeeInnerExceptionMsg">Flag to exclude exceptions stating 'See inner exception' for details.</param>
        /// <returns>An enumerable of exceptions.</returns>
        private static IEnumerable<Exception> GetAllException(Exception ex, bool excludeSeeInnerExceptionMsg = false)
        {
            var _innerExceptions = new List<Exception>();

            while (ex is not null)
            {
                _innerExceptions.Add(ex);
                ex = ex.InnerException!;
            }

            if (excludeSeeInnerExceptionMsg)
            {
                var exs = _innerExceptions.Where(d => !d.Message.Contains("See the inner exception for details", StringComparison.InvariantCultureIgnoreCase)).ToList();
                if (exs.Any())
                {
                    _innerExceptions = exs;
                }
            }

            return _innerExceptions;
        }
    }
}
