using DPA.Core.DataCollector.Dal.Clr;
using JetBrains.Metadata.Access;

namespace DPA.Core.Model.Session
{
  /// <summary>
  /// A method as the runtime reported its load in a session: its module by index in the session's module
  /// table, its metadata token and its name parts, not yet persisted.
  /// </summary>
  public class MetadataMethod
  {
    public MetadataMethod(MethodLoad methodLoad)
    {
      MetadataModuleIndex = methodLoad.ManagedModuleIndex;
      MetadataToken = new MetadataToken(methodLoad.Token);
      MethodNameParts = new MethodNameParts(methodLoad.NamespaceAndType, methodLoad.Name, methodLoad.Signature);
    }

    public int MetadataModuleIndex { get; }
    public MetadataToken MetadataToken { get; }
    public MethodNameParts MethodNameParts { get; }

    public override string ToString() => MethodNameParts.ToString();
  }
}
