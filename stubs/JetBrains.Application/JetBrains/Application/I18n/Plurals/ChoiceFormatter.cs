// Stands in for the host platform's plural-choice formatter; it formats with its culture's ordinary rules.
using System;
using System.Globalization;

namespace JetBrains.Application.I18n.Plurals;

public class ChoiceFormatter : IFormatProvider
{
  private readonly CultureInfo myCulture;

  public ChoiceFormatter(CultureInfo culture) => myCulture = culture;

  public object? GetFormat(Type? formatType) => myCulture.GetFormat(formatType);
}
