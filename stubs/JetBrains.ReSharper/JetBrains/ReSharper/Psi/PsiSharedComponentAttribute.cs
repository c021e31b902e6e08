// Stands in for the IDE's attribute that marks a code-model component shared by all solutions.
using System;

namespace JetBrains.ReSharper.Psi;

[AttributeUsage(AttributeTargets.Class)]
public sealed class PsiSharedComponentAttribute : Attribute
{
}
