/*
 * Groups a delegate's captured variables under one top-level node labeled "Captured variables",
 * whose children are the entities passed in.
 */
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Backend;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Client.Values.DelegateSubscribers;

public class DelegateCapturedVariables : IValueGroup
{
  private readonly IEnumerable<IValueEntity> myCapturedValueEntities;

  public DelegateCapturedVariables(IEnumerable<IValueEntity> capturedValueEntities)
  {
    myCapturedValueEntities = capturedValueEntities;
  }

  public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = new CancellationToken())
  {
    // The key uses the DelegateCapturedVariables origin kind and no flags.
    return new ValueKeyPresentation(SimpleName, ValueOriginKind.DelegateCapturedVariables, ValueFlags.None, null, null);
  }

  public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = new CancellationToken())
  {
    // The group itself shows an empty value; only its children carry data.
    return SimplePresentation.CreateSimple(PresentationBuilder.New());
  }

  public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = new CancellationToken())
  {
    // Returns the stored sequence as given, so a lazy sequence is enumerated again on each call.
    return myCapturedValueEntities;
  }

  public string SimpleName => "Captured variables";
  public bool IsTop => true;
}
