// Asks the frontend to check the coverage licence.
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverLicenseHost : RdReflectionBindableBase
  {
    public RdSignal<Unit> CheckLicenseRequested { get; }

    public void CheckLicense() => CheckLicenseRequested.Fire(Unit.Instance);
  }
}
