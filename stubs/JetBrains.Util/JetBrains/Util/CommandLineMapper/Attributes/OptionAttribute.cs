// Stand-in for the platform's command-line mapper option attribute base: a key that maps onto a property.
using System;

namespace JetBrains.Util.CommandLineMapper.Attributes
{
  [AttributeUsage(AttributeTargets.Property)]
  public abstract class OptionAttribute : Attribute
  {
    protected OptionAttribute(string key) => Key = key;

    public string Key { get; }

    public bool IsRequired { get; set; }

    public string HelpText { get; set; } = "";

    /// <summary>Set on the property when the key is absent; null leaves the property as it is.</summary>
    public object? DefaultValue { get; set; }

    /// <summary>Placeholder for the value in help; null for a key that takes no value.</summary>
    public abstract string? ValueName { get; }

    /// <summary>Turns the text after the key (null when the key stands alone) into the property's value.</summary>
    public abstract object? Parse(string? value);
  }
}
