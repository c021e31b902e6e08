// Stands in for the host platform's mark of a data-rule finder part, with its instantiation and priority.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.Application.DataContext;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExportFindDataRulesAttribute : Attribute
{
  public ExportFindDataRulesAttribute(Instantiation instantiation) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }

  public double Priority { get; set; }
}
