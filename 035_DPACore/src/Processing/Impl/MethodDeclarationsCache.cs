using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using JetBrains.Annotations;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Metadata;
using JetBrains.Common.Util.Metadata.Navigation;
using JetBrains.Common.Util.Navigation;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Navigation;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Caches;
using JetBrains.ReSharper.Psi.CSharp.Util;
using JetBrains.ReSharper.Psi.Pointers;
using JetBrains.Util;
using JetBrains.Util.Logging;
using static JetBrains.ReSharper.Psi.Pointers.PsiPointersExtensions;

namespace DPA.Core.Processing.Impl
{
  [UsedImplicitly]
  public class MethodDeclarationsCache
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<MethodNavigationInfoCache>();

    private readonly ISolution mySolution;
    private readonly ISymbolCache mySymbolCache;
    private readonly MethodNavigationInfoCache myMethodNavigationInfoCache;
    private readonly IModuleReferenceResolveContext myModuleReferenceResolveContext;

    /// <summary>
    /// Holds element pointers, not elements. Each hit re-resolves its pointer, and a pointer that
    /// no longer resolves is removed and the lookup is rebuilt.
    /// </summary>
    private readonly ConcurrentDictionary<Method, IDeclaredElementPointer<IDeclaredElement>> myMethodToDeclaration
      = new ConcurrentDictionary<Method, IDeclaredElementPointer<IDeclaredElement>>(Method.ByMethodIdComparer);

    public MethodDeclarationsCache([NotNull] ISolution solution, [NotNull] ISymbolCache symbolCache, [NotNull] MethodNavigationInfoCache methodNavigationInfoCache)
    {
      mySolution = solution ?? throw new ArgumentNullException(nameof (solution));
      mySymbolCache = symbolCache ?? throw new ArgumentNullException(nameof (symbolCache));
      myMethodNavigationInfoCache = methodNavigationInfoCache ?? throw new ArgumentNullException(nameof (methodNavigationInfoCache));

      // Used as the compilation context cookie around every navigation lookup.
      myModuleReferenceResolveContext = UniversalModuleReferenceContext.Instance;
    }

    [CanBeNull]
    private IDeclaredElement SingleItem(IList<IDeclaredElement> elements)
    {
      if (elements.Count == 0)
        return null;
      if (elements.Count == 1)
        return elements[0];

      // on java - multiple items returned - duplicates
      if (!(elements[0] is IXmlDocIdOwner firstElement))
        return null;

      for (var i = 1; i < elements.Count; i++)
      {
        if (!(elements[i] is IXmlDocIdOwner element))
          return null;
        if (element.XMLDocId != firstElement.XMLDocId)
          return null;
      }

      return firstElement;
    }

    public bool TryGetDeclaredElement(Method method, out IDeclaredElement singleDeclaredElement)
    {
      if (myMethodToDeclaration.TryGetValue(method, out var pointer))
      {
        singleDeclaredElement = pointer.FindDeclaredElement();
        if (singleDeclaredElement != null)
          return true;

        // The stale entry is dropped, and control falls through to a fresh resolution below.
        _ = myMethodToDeclaration.TryRemove(method, out _);
      }

      var methodNavigationInfo = myMethodNavigationInfoCache.GetNavigationInfo(method);

      // Without navigation info nothing is cached, so later calls try again.
      if (methodNavigationInfo == null)
      {
        singleDeclaredElement = null;
        return false;
      }

      IList<IDeclaredElement> declaredElements;
      using (CompilationContextCookie.GetOrCreate(myModuleReferenceResolveContext))
      {
        declaredElements = PsiNavigationHelper.GetDeclaredElementsByNavigationInfo(mySolution, methodNavigationInfo, false);
      }

      singleDeclaredElement = SingleItem(declaredElements);

      // No match or an ambiguous match is not cached, so each call repeats the lookup and the
      // warning.
      if (singleDeclaredElement == null)
      {
        ourLogger.Warn("{0} have {1} matching declared elements, assuming it is not ignored", method.NameParts, declaredElements.Count);
        return false;
      }

      // If another thread added this method first, its pointer is kept, and this call still
      // returns the element it resolved itself.
      myMethodToDeclaration.TryAdd(method, singleDeclaredElement.CreateElementPointer());

      return true;
    }

    /// <summary>
    /// Searches only type elements declared in the given file. The cache is shared with the other
    /// overload, so a cached hit is returned without checking that it belongs to psiSourceFile.
    /// </summary>
    public bool TryGetDeclaredElement(Method method, IPsiSourceFile psiSourceFile, out IDeclaredElement singleDeclaredElement)
    {
      if (myMethodToDeclaration.TryGetValue(method, out var pointer))
      {
        singleDeclaredElement = pointer.FindDeclaredElement();
        if (singleDeclaredElement != null)
          return true;

        _ = myMethodToDeclaration.TryRemove(method, out _);
      }

      var methodNavigationInfo = myMethodNavigationInfoCache.GetNavigationInfo(method);

      if (methodNavigationInfo == null)
      {
        singleDeclaredElement = null;
        return false;
      }

      var elements = mySymbolCache.GetTypesAndNamespacesInFile(psiSourceFile).OfType<ITypeElement>();
      IList<IDeclaredElement> declaredElements;
      using (CompilationContextCookie.GetOrCreate(myModuleReferenceResolveContext))
      {
        declaredElements = PsiNavigationHelper.GetDeclaredElementsByNavigationInfo(elements, methodNavigationInfo);
      }

      singleDeclaredElement = SingleItem(declaredElements);

      if (singleDeclaredElement == null)
      {
        ourLogger.Warn("{0} have {1} matching declared elements, assuming it is not ignored", method.NameParts, declaredElements.Count);
        return false;
      }

      myMethodToDeclaration.TryAdd(method, singleDeclaredElement.CreateElementPointer());

      return true;
    }

    /// <summary>
    /// Counts only resolved declaration pointers, not navigation-info entries.
    /// </summary>
    public int CacheSize => myMethodToDeclaration.Count;
  }

  [UsedImplicitly]
  public class MethodNavigationInfoCache
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<MethodNavigationInfoCache>();
    private readonly ConcurrentDictionary<Method, NavigationInfoContainer> myMethodToNavigationInfo = new ConcurrentDictionary<Method, NavigationInfoContainer>(Method.ByMethodIdComparer);

    [CanBeNull]
    public NavigationInfoContainer GetNavigationInfo(Method method)
    {
      // GetOrAdd stores whatever the factory returns, null included, so a method is not rebuilt on
      // later calls. Under contention the factory may run more than once.
      return myMethodToNavigationInfo.GetOrAdd(method, m =>
      {
        var methodNameParts = m.NameParts;
        return ourLogger.Catch(() => NavigationInfoContainerBuilder.Build(ETWNavigation.BuildCallTreeNavigationInfoFromETW(methodNameParts.Name, methodNameParts.NamespaceAndType, methodNameParts.EtwSignature)));
      });
    }
  }
}
