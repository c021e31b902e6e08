/*
 * Supplies this shell's privacy policy provider with acceptance forced on. The base provider gets
 * all of its constructor arguments unchanged, and the only override reports the policy as always
 * accepted.
 */
using Avalonia.Threading;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.JetBrainsShared;
using JetBrains.Application.License2;
using JetBrains.Application.License2.ConsentOptions;
using JetBrains.Application.License2.LicenseServerSupport.JBAccount;
using JetBrains.Application.License2.UIInteractive;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;
using JetBrains.UI.Avalonia.Host;
using JetBrains.Util;

namespace JetBrains.Profilers.Components;

[ShellComponent(Instantiation.DemandAnyThreadUnsafe)]
public class DotMemoryRiderPrivatePolicyChecker(Lifetime lifetime, ILogger logger, DataAccess dataAccess,
  IThreading threading, ILazy<IJetBrainsLicenseServerAccessor> serverAccessor, IConsentOptions consentOptions) 
  : PrivacyPolicyProvider(lifetime, logger, dataAccess, threading, serverAccessor, consentOptions)
{
  /// <summary>
  /// Returns true whatever dataAccess holds, so acceptance never depends on stored data.
  /// </summary>
  protected override bool IsAlwaysAccepted(DataAccess dataAccess) => true;
}
