/*
 * A signal whose values can be fired together with a ulong timestamp.
 */
using System;
using DPA.Core.DataCollector.Dal;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace DPA.Core.Session
{
  public interface ISignalWithTimestamp<T>
  {
    void Fire(ulong timestamp, T value);
    /// <summary>
    /// Handlers here get the value wrapped together with its timestamp.
    /// </summary>
    void AdviseWithTimestamp(Lifetime lifetime, Action<EventWithTimestamp<T>> handler);
    /// <summary>
    /// Handlers here get the bare value without a timestamp.
    /// </summary>
    void Advise(Lifetime lifetime, Action<T> handler);
  }
}
