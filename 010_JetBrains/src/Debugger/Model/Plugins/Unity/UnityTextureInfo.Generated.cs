/*
 * Holds a texture's size, its pixel values as ints and a few descriptive fields as an Rd bindable
 * object, together with the two delegates that move it over the wire. Read and Write walk the same
 * sequence: the RdId, width, height, the pixel list, original width and height, the format string,
 * the name and the alpha flag. A change to either delegate has to be made to the other in step,
 * because the stream carries no field names. The constructor is the only place that sets the
 * properties, and Print drives both the indented dump and the one-line ToString.
 */
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Util;
using JetBrains.Serialization;
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Platform.RdFramework;
using JetBrains.Platform.RdFramework.Base;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Platform.RdFramework.Tasks;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Platform.RdFramework.Text;

// ReSharper disable RedundantNameQualifier
// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace
// ReSharper disable UnusedParameter.Local

namespace JetBrains.Debugger.Model.Plugins.Unity
{
  #region Custom serializers and user code blocks

  #endregion

  public sealed class UnityTextureInfo : RdBindableBase
  {
    #region Constants, Statics and Descriptors
    
    /// <summary>
    /// Each value is read at the same position Write put it. The RdId read first is attached after
    /// construction through WithId rather than passed to the constructor.
    /// </summary>
    public static CtxReadDelegate<UnityTextureInfo> Read = (SerializationCtx ctx, UnsafeReader reader) => 
    {
      var _id = RdId.Read(reader);
      var width = reader.ReadInt();
      var height = reader.ReadInt();
      // ReadIntList is a static field declared below this one. The lambda only looks it up when it
      // runs, and by then all static initializers have finished.
      var pixels = ReadIntList(ctx, reader);
      var originalWidth = reader.ReadInt();
      var originalHeight = reader.ReadInt();
      var graphicsTextureFormat = reader.ReadString();
      var textureName = reader.ReadString();
      var hasAlphaChannel = reader.ReadBool();
      return new UnityTextureInfo(width, height, pixels, originalWidth, originalHeight, graphicsTextureFormat, textureName, hasAlphaChannel).WithId(_id);
    };
    
    /// <summary>
    /// Built with the library's list combinator over single int readers. WriteIntList below is its
    /// counterpart, and both must keep the same element type.
    /// </summary>
    public static CtxReadDelegate<List<int>> ReadIntList = JetBrains.Rd.Impl.SerializersEx.List<int>(JetBrains.Rd.Impl.Serializers.ReadInt);
    
    public static CtxWriteDelegate<UnityTextureInfo> Write = (SerializationCtx ctx, UnsafeWriter writer, UnityTextureInfo value) => 
    {
      value.RdId.Write(writer);
      writer.Write(value.Width);
      writer.Write(value.Height);
      WriteIntList(ctx, writer, value.Pixels);
      writer.Write(value.OriginalWidth);
      writer.Write(value.OriginalHeight);
      writer.Write(value.GraphicsTextureFormat);
      writer.Write(value.TextureName);
      writer.Write(value.HasAlphaChannel);
    };
    
    public static CtxWriteDelegate<List<int>> WriteIntList = JetBrains.Rd.Impl.SerializersEx.List<int>(JetBrains.Rd.Impl.Serializers.WriteInt);
    #endregion
    
    #region Properties
    
    public int Width { get; private set; }
    
    public int Height { get; private set; }

    /// <summary>
    /// The constructor stores the list it is given, not a copy. Later changes made to that list
    /// through another reference show up here.
    /// </summary>
    [NotNull] public List<int> Pixels { get; private set; }
    
    public int OriginalWidth { get; private set; }
    
    public int OriginalHeight { get; private set; }

    [NotNull] public string GraphicsTextureFormat { get; private set; }

    [NotNull] public string TextureName { get; private set; }
    
    public bool HasAlphaChannel { get; private set; }
    
    #endregion
    
    #region Primary methods
    
    public UnityTextureInfo(int width, int height, [NotNull] List<int> pixels, int originalWidth, int originalHeight, [NotNull] string graphicsTextureFormat, [NotNull] string textureName, bool hasAlphaChannel)
    {
      // All three reference arguments are checked before any property is set, so a rejected call
      // leaves no partly built object. The int and bool arguments accept any value, including zero
      // or negative sizes.
      if (pixels == null) throw new ArgumentNullException("pixels");
      if (graphicsTextureFormat == null) throw new ArgumentNullException("graphicsTextureFormat");
      if (textureName == null) throw new ArgumentNullException("textureName");
      
      Width = width;
      Height = height;
      Pixels = pixels;
      OriginalWidth = originalWidth;
      OriginalHeight = originalHeight;
      GraphicsTextureFormat = graphicsTextureFormat;
      TextureName = textureName;
      HasAlphaChannel = hasAlphaChannel;
    }
    
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("UnityTextureInfo (");
      using (printer.IndentCookie())
      {
        printer.Print("width = "); Width.PrintEx(printer); printer.Println();
        printer.Print("height = "); Height.PrintEx(printer); printer.Println();
        printer.Print("pixels = "); Pixels.PrintEx(printer); printer.Println();
        printer.Print("originalWidth = "); OriginalWidth.PrintEx(printer); printer.Println();
        printer.Print("originalHeight = "); OriginalHeight.PrintEx(printer); printer.Println();
        printer.Print("graphicsTextureFormat = "); GraphicsTextureFormat.PrintEx(printer); printer.Println();
        printer.Print("textureName = "); TextureName.PrintEx(printer); printer.Println();
        printer.Print("hasAlphaChannel = "); HasAlphaChannel.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    #endregion
    
    //custom toString
    public override string ToString()
    {
      // Reuses Print with a printer that keeps everything on one line, so ToString and Print list
      // the same fields.
      var sb = new SingleLinePrettyPrinter();
      Print(sb);
      return sb.ToString();
    }
  }
}
