// Stands in for the host build script's file-system namespace, which part 021 imports without taking a type from it.

namespace JetBrains.Application.BuildScript.Filesystem;

public static class FilesystemNamespace
{
}
