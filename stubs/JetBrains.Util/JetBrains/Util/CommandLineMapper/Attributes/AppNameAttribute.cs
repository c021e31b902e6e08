// Stand-in for the platform's command-line mapper attribute naming the program in help.
using System;

namespace JetBrains.Util.CommandLineMapper.Attributes
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class AppNameAttribute : Attribute
  {
    public AppNameAttribute(string name) => Name = name;

    public string Name { get; }
  }
}
