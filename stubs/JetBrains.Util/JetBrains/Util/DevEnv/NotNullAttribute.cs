// Stands in for the platform's annotation that a parameter or value is never null, where a file takes it from this namespace.
using System;

namespace JetBrains.Util.DevEnv;

[AttributeUsage(AttributeTargets.All)]
public sealed class NotNullAttribute : Attribute
{
}
