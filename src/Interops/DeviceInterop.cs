/*
 * Asks the browser, through the deviceInterop.js JavaScript module, whether it runs on a mobile
 * device.
 */
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops
{
    public class DeviceInterop : BaseInterop
    {
        public DeviceInterop(IJSRuntime jsRuntime) : base(jsRuntime, "deviceInterop.js")
        { }

        public async ValueTask<bool> IsMobileAsync()
        {
            // Awaits the module, then reads the isMobile result back as a bool.
            return await (await ModuleTask.Value).InvokeAsync<bool>("isMobile");
        }
    }
}
