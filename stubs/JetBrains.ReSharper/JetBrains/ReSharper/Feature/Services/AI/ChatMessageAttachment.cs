// Stands in for the IDE AI assistant's file attached to a chat message.

namespace JetBrains.ReSharper.Feature.Services.AI;

public sealed record ChatMessageAttachment(string Path, string Text);
