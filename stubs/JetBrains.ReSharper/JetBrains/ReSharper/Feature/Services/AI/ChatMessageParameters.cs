// Stands in for the IDE AI assistant's message that opens a chat: what the user sees, the system prompt, the attached files.
using System.Collections.Generic;

namespace JetBrains.ReSharper.Feature.Services.AI;

public sealed record ChatMessageParameters(string UserMessage, string SystemPrompt, List<ChatMessageAttachment> Attachments);
