using JetBrains.Rd;
using JetBrains.Rd.Impl;

namespace JetBrains.Rider.Model
{
  /// <summary>The answer to a file dialog: the chosen path, null when cancelled, and the kind of file asked for.</summary>
  public sealed class FileDialogResult
  {
    public FileDialogResult(string? path, FileType fileType)
    {
      Path = path;
      FileType = fileType;
    }

    public string? Path { get; }

    public FileType FileType { get; }

    public static readonly CtxReadDelegate<FileDialogResult> Read = (ctx, reader) =>
      new FileDialogResult(Serializers.ReadString.NullableClass()(ctx, reader), Serializers.ReadEnum<FileType>(ctx, reader));

    public static readonly CtxWriteDelegate<FileDialogResult> Write = (ctx, writer, value) =>
    {
      Serializers.WriteString.NullableClass()(ctx, writer, value.Path);
      Serializers.WriteEnum(ctx, writer, value.FileType);
    };
  }
}
