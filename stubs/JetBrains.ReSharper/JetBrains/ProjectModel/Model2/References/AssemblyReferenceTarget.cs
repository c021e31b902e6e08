// Stands in for the IDE's target of an assembly reference: the assembly's name.
using JetBrains.Metadata.Utils;

namespace JetBrains.ProjectModel.Model2.References;

public sealed record AssemblyReferenceTarget(AssemblyNameInfo AssemblyName);
