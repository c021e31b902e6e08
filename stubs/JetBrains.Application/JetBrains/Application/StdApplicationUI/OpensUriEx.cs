// Stands in for the host platform's opening of a link in the browser; there is no browser here.
using System;

namespace JetBrains.Application.StdApplicationUI;

public static class OpensUriEx
{
  public static void Open(Uri uri)
  {
  }
}
