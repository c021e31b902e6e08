// Stand-in for the host metadata reader's reader of method bodies from an assembly image.
using System;

namespace JetBrains.Metadata.Reader.API
{
  public interface IImageBodyReader : IDisposable
  {
    /// <summary>The method's IL, locals and handlers; null for a method without a body.</summary>
    IMethodBody GetMethodBody(IMetadataMethod method);
  }
}
