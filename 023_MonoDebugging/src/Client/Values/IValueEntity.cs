using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// A node of the values tree: a value or a group, with its name, presentation and children.
  /// </summary>
  public interface IValueEntity
  {
    string SimpleName { get; }

    IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default);

    IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default);

    IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default);
  }
}
