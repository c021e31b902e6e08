// Stands in for the host platform's licensing constants: the build date that subscription checks compare against.
using System;
using System.IO;

namespace JetBrains.Application.BuildScript.Application.Eula;

public static class UltimateLicensingConstants
{
  public static readonly DateTime ProductBuiltDateUsedForSubscriptionCheck = File.GetLastWriteTimeUtc(typeof(UltimateLicensingConstants).Assembly.Location).Date;
}
