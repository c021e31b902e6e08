// Stands in for the host build script's attribute that marks a static method as a build step, whose parameters are the artifacts it takes and whose result the artifacts it yields.
using System;

namespace JetBrains.Build;

[AttributeUsage(AttributeTargets.Method)]
public sealed class BuildStepAttribute : Attribute
{
}
