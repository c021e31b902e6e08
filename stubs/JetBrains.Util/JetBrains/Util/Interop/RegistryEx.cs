// Stands in for the utility library's registry access by view (64-bit, 32-bit, the process's own).
using Microsoft.Win32;
using JetBrains.Diagnostics;

namespace JetBrains.Util.Interop
{
  public static class RegistryEx
  {
    public sealed class RegistryHiveAccess(RegistryHive hive, RegistryView view)
    {
      public uint? GetDwordValue(BackSlashSeparatedRelativePath path, string name, OnError onError) =>
        GetValue(path, name, onError) is int value ? unchecked((uint)value) : null;

      public string GetStringValue(BackSlashSeparatedRelativePath path, string name, OnError onError) => GetValue(path, name, onError) as string;

      private object GetValue(BackSlashSeparatedRelativePath path, string name, OnError onError)
      {
        using var baseKey = RegistryKey.OpenBaseKey(hive, view);
        using var key = baseKey.OpenSubKey(path.Path);
        var value = key?.GetValue(name);
        if (value == null)
          onError.Report($@"No value {name} in {hive}\{path}");
        return value;
      }
    }

    public static RegistryHiveAccess InProcessSpecific(this RegistryKey key) => new(HiveOf(key), RegistryView.Default);

    public static RegistryHiveAccess InWin32(this RegistryKey key) => new(HiveOf(key), RegistryView.Registry32);

    public static RegistryHiveAccess InSystemNative(this RegistryKey key) =>
      new(HiveOf(key), System.Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

    private static RegistryHive HiveOf(RegistryKey key) => key.Name == "HKEY_CURRENT_USER" ? RegistryHive.CurrentUser : RegistryHive.LocalMachine;
  }
}
