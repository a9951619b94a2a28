// Stand-in for the server that the library's users run: the messages of one group conversation, in memory, as seen
// by alice. Seeded at start-up with messages of alice and bob over five days (the last ones of bob unread), two of them
// with pictures drawn here (SVG) and stored with the attachments.
using System.Collections.Concurrent;
using System.Text;
using ELDELIA.Blazor.Components.Models;

namespace ExampleBackend;

public static class ChatEndpoints
{
    public const int PageSize = 10;

    public static void MapChatEndpoints(this WebApplication app, ConcurrentDictionary<long, (string Name, string ContentType, byte[] Data)> attachments, Func<long> newAttachmentId)
    {
        var messages = new List<MessageModel>();
        AttachmentModel Picture(string color)
        {
            var svg = Encoding.UTF8.GetBytes($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"320\" height=\"240\"><rect width=\"320\" height=\"240\" fill=\"{color}\"/><circle cx=\"160\" cy=\"120\" r=\"80\" fill=\"#fff\"/></svg>");
            var id = newAttachmentId();
            attachments[id] = ($"photo{id}.svg", "image/svg+xml", svg);
            return new() { AttachmentId = id, Type = "image/svg+xml", Size = svg.Length, Metadata = "{\"Width\":320,\"Height\":240}" };
        }
        // Six a day from 9:00 (UTC), from five days ago to yesterday
        for (var k = 0; k < 30; k++)
        {
            var sent = DateTime.UtcNow.Date.AddDays(k / 6 - 5).AddHours(9).AddMinutes(10 * (k % 6));
            var fromMe = k % 3 == 1;
            messages.Add(new()
            {
                MessageId = k + 1,
                Body = $"Message {k + 1}",
                SenderUsername = fromMe ? "alice" : "bob",
                IsFromMe = fromMe,
                DateCreated = sent,
                DateSent = sent,
                DateReceived = sent,
                DateRead = !fromMe && k > 21 ? null : sent,
                Attachments = k == 21 ? [Picture("#65aadd")] : k == 25 ? [Picture("#e17076"), Picture("#7bc862")] : [],
            });
        }

        // The PageSize messages before the one of id "before" (or the last ones), oldest first
        app.MapGet("/Chat/Messages", (long? before) =>
        {
            lock (messages)
                return messages.Where(m => before is null || m.MessageId < before).TakeLast(PageSize).ToList();
        });

        // A message of alice: its text and the attachments already uploaded
        app.MapPost("/Chat/Messages", (MessageModel model) =>
        {
            lock (messages)
            {
                var message = new MessageModel
                {
                    MessageId = messages.Count + 1,
                    Body = model.Body,
                    SenderUsername = "alice",
                    IsFromMe = true,
                    DateCreated = DateTime.UtcNow,
                    DateSent = DateTime.UtcNow,
                    Attachments = model.Attachments,
                };
                messages.Add(message);
                return message;
            }
        });
    }
}
