// Stands in for the IDE code model's compilation context scope; the stand-in has one context only, so the cookie only marks the scope.
using System;
using JetBrains.ReSharper.Resources.Shell;

namespace JetBrains.ReSharper.Psi;

public static class CompilationContextCookie
{
  public static IDisposable GetExplicitUniversalContextIfNotSet() => ReadLockCookie.Create();

  public static IDisposable GetOrCreate(JetBrains.Metadata.Reader.API.IModuleReferenceResolveContext? context) => ReadLockCookie.Create();
}
