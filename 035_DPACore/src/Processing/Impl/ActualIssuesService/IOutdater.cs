/*
 * Outdates issues for a module's metadata and computes IL hashes for a session's metadata module.
 * The metadata comes in as a Lazy, so it is built only on first access.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using DPA.Core.Session;
using DPA.Core.Session.Metadata;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  public interface IOutdater
  {
    void Outdate(IModuleMetadata module);

    void CalculateIlHashes(Lazy<IModuleMetadata> metadata, MetadataModule module, ISession session);
  }
}
