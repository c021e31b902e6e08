// Stands in for the host build script's artifact holding the text of the IDE SDK's licence agreement.
using JetBrains.Build;

namespace JetBrains.Application.BuildScript.Application.Eula;

[BuildArtifact(Cardinality.ExactlyOne)]
public sealed record RiderSdkLicenseAgreementArtifact(string Text);
