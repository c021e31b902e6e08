// Stands in for the IDE's attribute registering a test run host's presentation.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

[AttributeUsage(AttributeTargets.Class)]
public sealed class UnitTestHostProviderDescriptorAttribute : Attribute
{
  public UnitTestHostProviderDescriptorAttribute(Instantiation instantiation = Instantiation.LegacyDefault) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
