/*
 * Renders nothing: BuildRenderTree is empty, so placing this component adds no markup.
 */
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Models.Dialog;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ELDELIA.Blazor.Components;

public class _Imports : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }
}
