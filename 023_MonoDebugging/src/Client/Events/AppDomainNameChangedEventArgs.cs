/*
 * Event data holding a numeric identifier of an application domain and its new name, both fixed
 * when the object is constructed.
 */
using System;

namespace Mono.Debugging.Client.Events
{
  public class AppDomainNameChangedEventArgs : EventArgs
  {
    public ulong ID { get; }

    public string NewAppDomainName { get; }

    public AppDomainNameChangedEventArgs(ulong id, string newAppDomainName)
    {
      ID = id;
      NewAppDomainName = newAppDomainName;
    }
  }
}
