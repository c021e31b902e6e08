// Stands in for the host installer's choice between extracting packages into the bin folder and fixing paths to where they already are.

namespace JetBrains.Application.BuildScript.Install.Hacks;

public enum HackBehavior
{
  Extract,
  FixPathsInsteadOfExtraction,
}
