/*
 * Declares disposable event-handle calls: Set, Reset, Close, and WaitOne with no timeout, a
 * timeout in milliseconds or a TimeSpan.
 */
using System;

namespace DPA.Core.Util
{
  public interface IEventWaitHandle : IDisposable
  {
    bool Reset();

    bool Set();

    void Close();

    bool WaitOne();
    
    bool WaitOne(int millisecondsTimeout);
    bool WaitOne(TimeSpan timeout);
  }
}
