/*
 * Records command-line keys that subclasses register through Inherit, then asks the product
 * command line for the matching arguments when GetParamsForInheritance is called. Keys sit in a
 * set, so registering one twice has no extra effect.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Hosting;
using JetBrains.Util;

namespace DotMemory.Ide.Core
{
  public abstract class CommandLineParametersInheritorBase : ICommandLineParametersInheritor
  {
    private readonly ISet<string> myParamsForPassToInheritor = new HashSet<string>();
    private readonly IProductCommandLine myCommandLine;

    public CommandLineParametersInheritorBase(IProductCommandLine commandLine)
    {
      myCommandLine = commandLine;
    }

    private bool HasValue([NotNull] string key)
    {
      return myCommandLine.TryGetKeyValue(key, false) != null;
    }

    protected void Inherit([NotNull] string key, bool withValueOnly = false)
    {
      // With withValueOnly set, a key is registered only when the current command line returns a
      // non-null value for it.
      if (withValueOnly && !HasValue(key))
        return;

      myParamsForPassToInheritor.Add(key);
    }

    public IEnumerable<string> GetParamsForInheritance()
    {
      return myCommandLine.GetArguments(myParamsForPassToInheritor.ToArray());
    }
  }
}
