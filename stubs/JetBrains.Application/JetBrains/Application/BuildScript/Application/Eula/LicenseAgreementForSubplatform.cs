// Stands in for the host build script's artifact attaching a licence agreement to a subplatform's package.
using JetBrains.Application.BuildScript.Solution;

namespace JetBrains.Application.BuildScript.Application.Eula;

public sealed record LicenseAgreementForSubplatform(SubplatformName SubplatformName, ToolboxSubscriptionAgreementArtifact Agreement);
