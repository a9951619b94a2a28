/*
 * Renders two password fields, one for the password and one for its confirmation, each bound
 * two-way to the PasswordModel given as Model. Each InputText writes its typed value back into
 * Model through ValueChanged, and the Label and ValidationMessage beside it point at the same
 * property. Disabled switches both fields at once. No comparison of the two values happens here,
 * so any check that they match is left to the validation that reads the model.
 */
#region Using Directives

using System.Linq.Expressions;

using ELDELIA.Blazor.Components.Models;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

#endregion

namespace ELDELIA.Blazor.Components;

/// <summary>
/// Composant Blazor permettant de saisir et confirmer un mot de passe.
/// </summary>
public class Password : ComponentBase
{
    #region Parameters

    /// <summary>
    /// Indique si les champs de saisie sont désactivés.
    /// </summary>
    [Parameter]
    public bool Disabled
    { get; set; } = default!;

    /// <summary>
    /// Modèle contenant les valeurs du mot de passe et de sa confirmation.
    /// </summary>
    [Parameter]
    public PasswordModel Model
    { get; set; } = new();

    #endregion

    #region Protected Methods

    /// <summary>
    /// Construit l'arbre de rendu du composant.
    /// </summary>
    /// <param name="__builder">Constructeur de render tree.</param>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // InputText needs a cascading EditContext, so this component must sit inside an EditForm
        // or the input throws when it initializes.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "form-floating mb-3");
        __builder.OpenComponent<InputText>(2);
        __builder.AddComponentParameter(3, "type", "password");
        __builder.AddComponentParameter(4, "id", "Password");
        __builder.AddComponentParameter(5, "placeholder", "Mot de passe");
        __builder.AddComponentParameter(6, "disabled", Disabled);
        __builder.AddComponentParameter(7, "class", "form-control");
        // The value new-password tells browsers not to fill in a stored password, and lets them
        // suggest a fresh one instead.
        __builder.AddComponentParameter(8, "autocomplete", "new-password");
        // Value, ValueChanged and ValueExpression together form the usual bind triple.
        // ValueExpression must name the same property, because InputText uses it to build the
        // field identifier that validation messages are keyed on.
        __builder.AddComponentParameter(9, "Value", Model.Password);
        __builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => Model.Password = __value));
        __builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => Model.Password));
        __builder.CloseComponent();
        __builder.AddMarkupContent(12, "\r\n    ");
        __builder.OpenComponent<Label>(13);
        // Label takes an object-typed expression, while ValidationMessage<string> below needs the
        // string-typed one for the same property.
        __builder.AddComponentParameter(14, "For", (Expression<Func<object>>)(() => Model.Password));
        __builder.CloseComponent();
        __builder.AddMarkupContent(15, "\r\n    ");
        __builder.OpenComponent<ValidationMessage<string>>(16);
        __builder.AddComponentParameter(17, "For", (Expression<Func<string>>)(() => Model.Password));
        __builder.CloseComponent();
        __builder.CloseElement();
        // Sequence numbers keep rising across both groups, since each must stay unique and fixed
        // for its position for render diffing to work.
        __builder.AddMarkupContent(18, "\r\n\r\n");
        __builder.OpenElement(19, "div");
        __builder.AddAttribute(20, "class", "form-floating mb-3");
        __builder.OpenComponent<InputText>(21);
        __builder.AddComponentParameter(22, "type", "password");
        // The ids are constants, so every instance of this component renders the same two ids.
        __builder.AddComponentParameter(23, "id", "PasswordConfirm");
        __builder.AddComponentParameter(24, "placeholder", "Confirmation mot de passe");
        __builder.AddComponentParameter(25, "disabled", Disabled);
        __builder.AddComponentParameter(26, "class", "form-control");
        __builder.AddComponentParameter(27, "autocomplete", "new-password");
        __builder.AddComponentParameter(28, "Value", Model.PasswordConfirm);
        // Only Model.PasswordConfirm changes here; the first field's value is left untouched.
        __builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => Model.PasswordConfirm = __value));
        __builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<string>>)(() => Model.PasswordConfirm));
        __builder.CloseComponent();
        __builder.AddMarkupContent(31, "\r\n    ");
        __builder.OpenComponent<Label>(32);
        __builder.AddComponentParameter(33, "For", (Expression<Func<object>>)(() => Model.PasswordConfirm));
        __builder.CloseComponent();
        __builder.AddMarkupContent(34, "\r\n    ");
        __builder.OpenComponent<ValidationMessage<string>>(35);
        __builder.AddComponentParameter(36, "For", (Expression<Func<string>>)(() => Model.PasswordConfirm));
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    #endregion
}
