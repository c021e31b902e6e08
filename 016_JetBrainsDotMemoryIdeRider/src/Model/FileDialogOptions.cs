/*
 * Carries a file-dialog request across the protocol as a title, a list of extensions and a file
 * type. Read takes the three fields in the same order that Write puts them, so changing the order
 * in one of them without the other breaks decoding.
 */
using System.Collections.Generic;
using JetBrains.Rd;
using JetBrains.Rd.Impl;

namespace JetBrains.Rider.Model
{
  /// <summary>A file dialog that the profiler process asks the IDE to show.</summary>
  public sealed class FileDialogOptions
  {
    public FileDialogOptions(string title, List<string> supportedFileExtensions, FileType fileType)
    {
      Title = title;
      SupportedFileExtensions = supportedFileExtensions;
      FileType = fileType;
    }

    public string Title { get; }

    public List<string> SupportedFileExtensions { get; }

    public FileType FileType { get; }

    public static readonly CtxReadDelegate<FileDialogOptions> Read = (ctx, reader) =>
      new FileDialogOptions(Serializers.ReadString(ctx, reader), Serializers.ReadString.List()(ctx, reader), Serializers.ReadEnum<FileType>(ctx, reader));

    public static readonly CtxWriteDelegate<FileDialogOptions> Write = (ctx, writer, value) =>
    {
      Serializers.WriteString(ctx, writer, value.Title);
      Serializers.WriteString.List()(ctx, writer, value.SupportedFileExtensions);
      Serializers.WriteEnum(ctx, writer, value.FileType);
    };
  }
}
