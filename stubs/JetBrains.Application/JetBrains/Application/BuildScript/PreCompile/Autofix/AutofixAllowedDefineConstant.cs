// Stands in for the host build script's artifact allowing one define constant in a subplatform's projects.
using JetBrains.Application.BuildScript.Solution;

namespace JetBrains.Application.BuildScript.PreCompile.Autofix;

public sealed record AutofixAllowedDefineConstant(SubplatformName SubplatformName, string DefineConstant);
