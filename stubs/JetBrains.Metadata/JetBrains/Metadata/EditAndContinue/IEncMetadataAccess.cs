// Stand-in for the host metadata reader's edit-and-continue view: the generation and its id.
using System;
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.EditAndContinue
{
  public interface IEncMetadataAccess : IMetadataAccess
  {
    int Generation { get; }
    Guid EncId { get; }
  }
}
