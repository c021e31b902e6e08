using System;

namespace Debugger.Common.Utils
{
  public static class EnvironmentUtils
  {
    /// <summary>
    /// The cloud web host sets WEBSITE_INSTANCE_ID for every site it runs.
    /// </summary>
    public static bool RunningInAzureAppService() =>
      !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WEBSITE_INSTANCE_ID"));
  }
}
