// Stands in for the IDE's source file of a document open in the editor.
using System;
using JetBrains.Application.Changes;
using JetBrains.DocumentModel;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.Util;

namespace JetBrains.ReSharper.Psi;

public sealed class DocumentPsiSourceFile : IPsiSourceFileWithLocation
{
  public DocumentPsiSourceFile(IDocument document, ProjectFileType languageType, PsiLanguageType primaryPsiLanguage)
  {
    Document = document;
    LanguageType = languageType;
    PrimaryPsiLanguage = primaryPsiLanguage;
    PsiStorage = new PsiSourceFileStorage(this);
  }

  /// <summary>
  /// Unlike the IDE, where every source file belongs to a PSI module and turns invalid once
  /// dropped, this stub has no module and is always valid.
  /// </summary>
  public IPsiModule? PsiModule => null;

  public IDocument Document { get; }

  public string Name => System.IO.Path.GetFileName(Document.Moniker);

  public string DisplayName => Name;

  public bool IsValid() => true;

  public string GetPersistentID() => Document.Moniker;

  public ProjectFileType LanguageType { get; }

  public PsiLanguageType PrimaryPsiLanguage { get; }

  public IPsiSourceFileProperties? Properties => null;

  public IModuleReferenceResolveContext? ResolveContext => null;

  public IPsiSourceFileStorage PsiStorage { get; }

  public ModificationStamp? InMemoryModificationStamp => null;

  public ModificationStamp? ExternalModificationStamp => null;

  public DateTime LastWriteTimeUtc => DateTime.UtcNow;

  public VirtualFileSystemPath Location => Document.Location!;
}
