/*
 * Reports whether any given exception is a FileNotFoundException whose lowercased message contains
 * one of the listed assembly names. Other exception types are skipped, an empty sequence yields
 * false, and the first match returns at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core
{
  public class VsComparabilityProcessor
  {
    public static string ComparabilityProblemMessage => "Unable to load Windows Forms Designer because one or more controls are using Visual Studio related assemblies";

    /// <summary>
    /// Entries must be lowercase, because they are matched against the lowercased message.
    /// </summary>
    private static readonly List<string> vsCorrespondedAssemblies = new()
    {
      "envdte",
    };

    public static bool HasVsRelatedErrors(IEnumerable<Exception> exceptions)
    {
      foreach (var ex in exceptions)
      {
        if (ex is System.IO.FileNotFoundException)
        {
          foreach (var vsAssembly in vsCorrespondedAssemblies)
          {
            if (ex.Message.ToLower().Contains(vsAssembly))
            {
              return true;
            }
          }
        }
      }

      return false;
    }
  }
}
