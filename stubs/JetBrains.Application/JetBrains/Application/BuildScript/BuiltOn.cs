// Stands in for the host build script's artifact telling when the build runs.
using System;

namespace JetBrains.Application.BuildScript;

public sealed record BuiltOn(DateTime BuiltOnUtc);
