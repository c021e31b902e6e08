using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Rider.Helpers
{
  public static class SinkEx
  {
    /// <summary>
    /// A sink that keeps the provider's latest value while the lifetime lives.
    /// </summary>
    public static IDataSink<T> ToSink<T>(IDataProvider<T> provider, Lifetime lifetime) => provider.ToSink(lifetime);
  }
}
