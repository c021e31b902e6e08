/*
 * Wraps a Soft debugger parameter mirror for the lite metadata parameter interface, and reads the
 * default value from the owning method's parameter metadata.
 */
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  public class SoftMetadataParameterLite : IMetadataParameterLite
  {
    public ParameterInfoMirror ParameterInfoMirror { get; }

    public SoftMetadataParameterLite(ParameterInfoMirror parameterInfoMirror)
    {
      ParameterInfoMirror = parameterInfoMirror;
    }

    public string Name => ParameterInfoMirror.Name;
    public int Index => ParameterInfoMirror.Position;
    public IMetadataTypeLite Type => MirrorsToLite.ToLite(ParameterInfoMirror.ParameterType);
    public object DefaultValue
    {
      get
      {
        // Looks up the owning method's metadata parameter list using the mirror's Position as the
        // index.
        var parameterDefinition = ParameterInfoMirror.Method.Metadata.Parameters[Index];
        // Returns null when no constant is recorded, so an explicit null default looks the same as
        // no default.
        return parameterDefinition.HasConstant ? parameterDefinition.Constant : null;
      }
    }
  }
}
