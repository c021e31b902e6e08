// Stands in for the host platform's attribute that marks a component of the start-up environment.
using System;

namespace JetBrains.Application.Environment;

[AttributeUsage(AttributeTargets.Class)]
public sealed class EnvironmentComponentAttribute : Attribute
{
}
