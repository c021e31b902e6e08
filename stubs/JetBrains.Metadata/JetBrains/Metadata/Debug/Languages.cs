// Stand-in for the host metadata reader's source language ids, as portable PDBs record them for each document.
using System;

namespace JetBrains.Metadata.Debug
{
  public static class Languages
  {
    public static readonly Guid FSharp = new("AB4F38C9-B6E6-43BA-BE3B-58080B2CCCE3");
  }
}
