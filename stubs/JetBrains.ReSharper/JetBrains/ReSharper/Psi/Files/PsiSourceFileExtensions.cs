// Stands in for the IDE's access to the syntax trees of a source file: only the tree of its primary language (Razor here) is built; there are no generated projections (no C# for Razor).
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.Razor;
using JetBrains.ReSharper.Psi.Razor.Parsing;
using JetBrains.ReSharper.Psi.ExtensionsAPI.Tree;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.Util;

namespace JetBrains.ReSharper.Psi.Files;

public static class PsiSourceFileExtensions
{
  public static IPsiModule? GetPsiModule(this IPsiSourceFile sourceFile) => sourceFile.PsiModule;

  public static VirtualFileSystemPath GetLocation(this IPsiSourceFile sourceFile) => ((IPsiSourceFileWithLocation) sourceFile).Location;

  public static IFile? GetPsiFile(this IPsiSourceFile sourceFile, PsiLanguageType language, DocumentRange range) => GetPsiFile(sourceFile, language);

  public static IFile? GetPsiFile(this IPsiSourceFile sourceFile, PsiLanguageType language, DocumentOffset offset) => GetPsiFile(sourceFile, language);

  /// <summary>The tree of the file's primary language: the one its code model gave it, else a Razor tree.</summary>
  public static IFile? GetPrimaryPsiFile(this IPsiSourceFile sourceFile) => sourceFile.PsiStorage.PrimaryFile ?? GetPsiFile(sourceFile, sourceFile.PrimaryPsiLanguage);

  public static JetBrains.Metadata.Reader.API.IModuleReferenceResolveContext? GetResolveContext(this IFile file) => file.SourceFile?.ResolveContext;

  private static IFile? GetPsiFile(IPsiSourceFile sourceFile, PsiLanguageType language)
  {
    if (language != sourceFile.PrimaryPsiLanguage || language is not RazorLanguage)
      return null;
    if (sourceFile.PsiStorage.PrimaryFile == null)
    {
      var file = (FileElement) RazorElementFactory.GetInstance(language).CreateFile(sourceFile.Document.Buffer, sourceFile.PsiModule);
      file.SourceFile = sourceFile;
      sourceFile.PsiStorage.PrimaryFile = file;
    }
    return sourceFile.PsiStorage.PrimaryFile;
  }
}
