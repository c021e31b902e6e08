/*
 * Carries the project environment the designer process needs and serializes it for the protocol.
 * Write sends a presence flag, then each array as a count followed by its items, the designer mode
 * as an int, the project folder path and the resource array. Read consumes that exact sequence,
 * using ReadArray for each array, so the field order in both must stay in step.
 */
using System.Linq;
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// What the designer process needs to know about the project once: assemblies, output folders, mode and project resources.
  /// </summary>
  public sealed class WinFormsDesignerEnvironmentModel
  {
    public WinFormsDesignerEnvironmentModel(FilePath[] assembliesPaths, FilePath[] outputDirectories, DesignerMode designerMode, FilePath projectFolderPath, ProjectResourceInfo[] projectResources)
    {
      AssembliesPaths = assembliesPaths;
      OutputDirectories = outputDirectories;
      DesignerMode = designerMode;
      ProjectFolderPath = projectFolderPath;
      ProjectResources = projectResources;
    }

    public FilePath[] AssembliesPaths { get; }

    public FilePath[] OutputDirectories { get; }

    public DesignerMode DesignerMode { get; }

    public FilePath ProjectFolderPath { get; }

    public ProjectResourceInfo[] ProjectResources { get; }

    /// <summary>A not-null flag, then the fields in order.</summary>
    public static WinFormsDesignerEnvironmentModel Read(SerializationCtx ctx, UnsafeReader reader) => !reader.ReadBool() ? null : new WinFormsDesignerEnvironmentModel(ReadArray(reader, () => FilePath.Read(ctx, reader)), ReadArray(reader, () => FilePath.Read(ctx, reader)), (DesignerMode)reader.ReadInt(), FilePath.Read(ctx, reader), ReadArray(reader, () => ProjectResourceInfo.Read(ctx, reader)));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, WinFormsDesignerEnvironmentModel value)
    {
      writer.Write(value != null);
      if (value == null) return;
      // A null array is written as count -1, which ReadArray turns back into null. An empty array
      // writes 0 and reads back empty. Two paths write 2 followed by two FilePath records, each
      // with its own presence flag.
      writer.Write(value.AssembliesPaths?.Length ?? -1); if (value.AssembliesPaths != null) foreach (var item in value.AssembliesPaths) { FilePath.Write(ctx, writer, item); }
      writer.Write(value.OutputDirectories?.Length ?? -1); if (value.OutputDirectories != null) foreach (var item in value.OutputDirectories) { FilePath.Write(ctx, writer, item); }
      // The mode travels as its int value and is cast back on read, so the enum's numbering must
      // match on both sides.
      writer.Write((int)value.DesignerMode);
      FilePath.Write(ctx, writer, value.ProjectFolderPath);
      writer.Write(value.ProjectResources?.Length ?? -1); if (value.ProjectResources != null) foreach (var item in value.ProjectResources) { ProjectResourceInfo.Write(ctx, writer, item); }
    }

    /// <summary>
    /// Reads a count, then calls read once per item in order; each call advances the shared reader.
    /// </summary>
    private static T[] ReadArray<T>(UnsafeReader reader, System.Func<T> read)
    {
      var count = reader.ReadInt();
      // The sign check comes first because Enumerable.Range throws on a negative count. ToArray
      // runs the reads at once, while the reader still sits at this array's items.
      return count < 0 ? null : Enumerable.Range(0, count).Select(_ => read()).ToArray();
    }

    public override string ToString() => "WinFormsDesignerEnvironmentModel(" + "AssembliesPaths = " + Show(AssembliesPaths) + ", " + "OutputDirectories = " + Show(OutputDirectories) + ", " + "DesignerMode = " + Show(DesignerMode) + ", " + "ProjectFolderPath = " + Show(ProjectFolderPath) + ", " + "ProjectResources = " + Show(ProjectResources) + ")";

    /// <summary>
    /// Arrays print as bracketed lists of their items' ToString, e.g. "[FilePath(Path = a.dll,
    /// IsRelative = False)]"; a null array prints "null".
    /// </summary>
    private static string Show(object value) => value is System.Collections.IEnumerable items && !(value is string) ? "[" + string.Join(", ", items.Cast<object>()) + "]" : value?.ToString() ?? "null";
  }
}
