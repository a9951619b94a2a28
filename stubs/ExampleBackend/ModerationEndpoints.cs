// Stand-in for the server that the library's users run: the endpoints where the example's handlers post the models of
// BlockUserModal, ReportUserModal and ReportChannelModal. They only log what they receive and answer an IdentityResultModel
// (an empty required reason fails under the reason's field name).
using System.Text.Json;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Models.Resources;
using ELDELIA.Blazor.Components.Resources;

namespace ExampleBackend;

public static class ModerationEndpoints
{
    public static void MapModerationEndpoints(this WebApplication app)
    {
        app.MapPost("/Users/{username}/Block", (string username, BlockUserModel model, ILogger<BlockUserModel> logger) =>
            Answer(logger, "Block user " + username, model, model.Report && string.IsNullOrWhiteSpace(model.ReportReason) ? nameof(model.ReportReason) : null));
        app.MapPost("/Users/{username}/Report", (string username, ReportUserModel model, ILogger<ReportUserModel> logger) =>
            Answer(logger, "Report user " + username, model, string.IsNullOrWhiteSpace(model.Reason) ? nameof(model.Reason) : null));
        app.MapPost("/Channels/{channelId:long}/Report", (long channelId, ReportChannelModel model, ILogger<ReportChannelModel> logger) =>
            Answer(logger, "Report channel " + channelId, model, string.IsNullOrWhiteSpace(model.Reason) ? nameof(model.Reason) : null));
    }

    private static IdentityResultModel Answer(ILogger logger, string what, object model, string? missingReason)
    {
        logger.LogInformation("{What}: {Model}", what, JsonSerializer.Serialize(model));
        return missingReason is null
            ? new() { Succeeded = true }
            : new() { Errors = [new() { Code = missingReason, Description = string.Format(ValidationAttributeResx.Required, ReportUserModalResx.Reason) }] };
    }
}
