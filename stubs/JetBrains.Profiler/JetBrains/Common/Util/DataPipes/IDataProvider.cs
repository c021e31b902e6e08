// Stands in for the profiler libraries' data pipe: a source of values that subscribers follow.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public interface IDataProvider<out T> : IDataProviderBase<T>
{
}
