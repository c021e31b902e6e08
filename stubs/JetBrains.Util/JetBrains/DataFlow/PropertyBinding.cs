// Stands in for the data-flow library's properties computed from other properties.
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public static class PropertyBinding
{
  public static IProperty<bool> CreateIsNotNull<T>(IProperty<T> source, Lifetime lifetime) where T : class
  {
    var flag = new Property<bool>("IsNotNull", source.Value != null);
    source.Change.Advise(lifetime, args => flag.Value = args.New != null);
    return flag;
  }
}
