// Stands in for the IDE's source file that syntax trees are built from: its document, file type, language and module.
using System;
using JetBrains.Application.Changes;
using JetBrains.DocumentModel;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi.Modules;

namespace JetBrains.ReSharper.Psi;

public interface IPsiSourceFile
{
  IPsiModule? PsiModule { get; }

  IDocument Document { get; }

  string Name { get; }

  string DisplayName { get; }

  bool IsValid();

  string GetPersistentID();

  ProjectFileType LanguageType { get; }

  PsiLanguageType PrimaryPsiLanguage { get; }

  IPsiSourceFileProperties? Properties { get; }

  IModuleReferenceResolveContext? ResolveContext { get; }

  IPsiSourceFileStorage PsiStorage { get; }

  ModificationStamp? InMemoryModificationStamp { get; }

  ModificationStamp? ExternalModificationStamp { get; }

  DateTime LastWriteTimeUtc { get; }
}
