// Stands in for the Roslyn worker's model: the id of a project as the worker knows it.
using System;

namespace JetBrains.Roslyn.Host.Models;

public sealed record RdProjectId(Guid Id);
