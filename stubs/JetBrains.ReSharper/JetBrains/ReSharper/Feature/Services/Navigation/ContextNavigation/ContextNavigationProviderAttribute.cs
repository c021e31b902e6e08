// Stands in for the IDE's mark of a context navigation provider component.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ContextNavigationProviderAttribute : Attribute
{
  public ContextNavigationProviderAttribute(Instantiation instantiation) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
