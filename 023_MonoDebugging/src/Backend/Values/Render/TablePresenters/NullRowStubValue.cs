/*
 * Stands in for a row value that has only a declared type. Its key presentation carries the IsNull
 * flag and that type, its value presentation is an error built from SimpleName, it has no
 * children, and it has no primary role.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

public class NullRowStubValue : IValue, IValueEntity
{
  public NullRowStubValue(IMetadataTypeLite type)
  {
    DeclaredType = type;
  }

  public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default)
  {
    return new ValueKeyPresentation(SimpleName, ValueOriginKind.Other, ValueFlags.IsNull, DeclaredType, null);
  }

  public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default)
  {
    return SimplePresentation.CreateError(SimpleName);
  }

  public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default)
  {
    return Array.Empty<IValueEntity>();
  }

  public string SimpleName => string.Empty;

  public IMetadataTypeLite DeclaredType { get; }

  public IValueRole GetPrimaryRole(IValueFetchOptions options)
  {
    // Callers must not ask this stub for a role; doing so throws NotSupportedException.
    throw new NotSupportedException();
  }
}
