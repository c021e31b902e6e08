// Stand-in for the host metadata reader's assembly name.
namespace JetBrains.Metadata.Utils
{
  public class AssemblyNameInfo
  {
    public AssemblyNameInfo(string name)
    {
      Name = name;
      FullName = name;
    }

    public string Name { get; }

    /// <summary>The display name it was read from, else the simple name.</summary>
    public string FullName { get; private set; } = null!;

    /// <summary>Reads the simple name from a display name ("Name, Version=..."); null when there is none.</summary>
    public static AssemblyNameInfo? TryParse(string? displayName)
    {
      var name = displayName?.Split(',')[0].Trim();
      return string.IsNullOrEmpty(name) ? null : new AssemblyNameInfo(name!) { FullName = displayName! };
    }

    public static AssemblyNameInfo Parse(string displayName) =>
      TryParse(displayName) ?? throw new System.ArgumentException($"Not an assembly name: '{displayName}'", nameof(displayName));

    public override string ToString() => Name;

    /// <summary>The name a reader's assembly carries, as this name.</summary>
    public static implicit operator AssemblyNameInfo?(System.Reflection.AssemblyName? name) =>
      name == null ? null : new AssemblyNameInfo(name.Name!) { FullName = name.FullName };
  }
}
