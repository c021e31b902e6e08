// Stands in for the host build script's artifact holding the subscription licence agreement text.

namespace JetBrains.Application.BuildScript.Application.Eula;

public sealed record ToolboxSubscriptionAgreementArtifact(string Text);
