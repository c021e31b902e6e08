/*
 * Contract for supplying command-line arguments to pass on to a launched process.
 */
using System.Collections.Generic;

namespace DotMemory.Ide.Core
{
  public interface ICommandLineParametersInheritor
  {
    IEnumerable<string> GetParamsForInheritance();
  }
}
