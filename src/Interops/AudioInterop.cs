/*
 * Plays audio in the browser through the play function of the audioInterop.js JavaScript module.
 */
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops
{
    public class AudioInterop : BaseInterop
    {
        public AudioInterop(IJSRuntime jsRuntime) : base(jsRuntime, "audioInterop.js")
        { }

        public async ValueTask PlayAsync(string file)
        {
            // Awaits the module reference first, then passes the file argument to play unchanged.
            await (await ModuleTask.Value).InvokeVoidAsync("play", file);
        }
    }
}
