using Aldavo.Labs.AspNetCore.Hub;

namespace Example.Hubs;

/// <summary>
/// A message with a text, received by the clients' handler named by its method.
/// </summary>
public class TextMessage : LabsMessage
{
    public TextMessage(string method, string text) : base(method) => Text = text;

    public string Text { get; }
}
