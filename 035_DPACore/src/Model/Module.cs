using DPA.Core.Util;
using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  /// <summary>
  /// A module by its file name. One made for comparison only has no id.
  /// </summary>
  public class Module
  {
    public Module(ModuleId id, string name)
    {
      Id = id;
      Name = name;
    }

    public Module(string name) : this(ModuleId.Empty, name)
    {
    }

    public ModuleId Id { get; }
    public string Name { get; }

    public override bool Equals(object obj) => obj is Module other && Name == other.Name;
    public override int GetHashCode() => HashEx.ComputeStringHash(Name);
    public override string ToString() => Name;
  }
}
