// Stand-in for the host metadata reader's assembly name.
namespace JetBrains.Metadata.Utils
{
  public class AssemblyNameInfo
  {
    public AssemblyNameInfo(string name)
    {
      Name = name;
    }

    public string Name { get; }

    public override string ToString() => Name;
  }
}
