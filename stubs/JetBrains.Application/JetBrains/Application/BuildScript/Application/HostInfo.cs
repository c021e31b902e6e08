// Stands in for the host platform's identity of the running product host, which names its per-user folders.
namespace JetBrains.Application.BuildScript.Application;

public sealed class HostInfo
{
  public HostInfo(string productName, string hostSuffix, int waveNumber, bool isStandalone)
  {
    ProductName = productName;
    HostSuffix = hostSuffix;
    WaveNumber = waveNumber;
    IsStandalone = isStandalone;
  }

  public string ProductName { get; }

  public string HostSuffix { get; }

  public int WaveNumber { get; }

  public bool IsStandalone { get; }

  /// <summary>The name of the host's per-user folders, e.g. dotMemory or dotMemoryRider.</summary>
  public string HostFolderName => ProductName + HostSuffix;
}
