/*
 * Group node that gathers synthetic variables under a fixed localized title and always reports
 * itself as top level. Unlike the simple group, it uses the SyntheticGroup origin kind and builds
 * a fresh empty presentation on each call.
 */
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Backend;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Resources;

namespace Mono.Debugging.Client.Values
{
  public class SyntheticVariableGroup : IValueGroup
  {
    /// <summary>
    /// Public and mutable, initialized once from the localized resources.
    /// </summary>
    public static string SyntheticVariablesGroup = Strings.SyntheticVariableGroup_SyntheticVariablesGroup;
    private readonly IEnumerable<IValueEntity> myValues;

    /// <summary>
    /// Copied from the static field when each instance is created, so reassigning the static later
    /// affects only groups created afterwards.
    /// </summary>
    public string SimpleName { get; } = SyntheticVariablesGroup;

    public SyntheticVariableGroup(IEnumerable<IValueEntity> values)
    {
      myValues = values;
    }

    public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default)
    {
      return new ValueKeyPresentation (SimpleName, ValueOriginKind.SyntheticGroup, ValueFlags.None, null, null);
    }

    public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default)
    {
      return SimplePresentation.CreateSimple(PresentationBuilder.New());
    }

    public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default)
    {
      return myValues;
    }

    public bool IsTop => true;
  }
}
