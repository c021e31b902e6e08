// Stands in for the IDE's attribute that registers a language-specific service for one language.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.ReSharper.Psi;

[AttributeUsage(AttributeTargets.Class)]
public sealed class LanguageAttribute : Attribute
{
  public LanguageAttribute(Type languageType, Instantiation instantiation)
  {
    LanguageType = languageType;
    Instantiation = instantiation;
  }

  public Type LanguageType { get; }

  public Instantiation Instantiation { get; }
}
