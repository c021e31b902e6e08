// Stands in for the host platform's provider of the privacy policy's acceptance; nothing is accepted unless a provider says its policy always is.
using JetBrains.Application.Components;
using JetBrains.Application.License2.ConsentOptions;
using JetBrains.Application.License2.LicenseServerSupport.JBAccount;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Application.JetBrainsShared;

public abstract class PrivacyPolicyProvider
{
  protected PrivacyPolicyProvider(Lifetime lifetime, ILogger logger, DataAccess dataAccess, IThreading threading,
    ILazy<IJetBrainsLicenseServerAccessor> serverAccessor, IConsentOptions consentOptions)
  {
  }

  protected virtual bool IsAlwaysAccepted(DataAccess dataAccess) => false;
}
