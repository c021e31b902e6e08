/*
 * Event data for a loaded module: its module info, the file it came from and its application
 * domain's name.
 */
using System;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Client.Events
{
  public class ModuleLoadedEventArgs : EventArgs
  {
    public ModuleLoadedEventArgs(IModuleInfo moduleInfo, string fileLocation, string appDomainName)
    {
      ModuleInfo = moduleInfo;
      FileLocation = fileLocation;
      AppDomainName = appDomainName;
    }

    public IModuleInfo ModuleInfo { get; }
    public string FileLocation { get; }
    public string AppDomainName { get; }
  }
}
