// ReSharper disable RedundantNameQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable RedundantEmptyNamespaceBody
// ReSharper disable RedundantNameQualifier
// ReSharper disable ConvertIfStatementToConditionalTernaryExpression
// ReSharper disable RedundantCaseLabel
// ReSharper disable RedundantNameQualifier
// ReSharper disable ConvertToAutoPropertyWithPrivateSetter
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable NotAccessedField.Local
// ReSharper disable InvertIf
// ReSharper disable ArrangeThisQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable UnusedMethodReturnValue.Global
// ReSharper disable InconsistentNaming
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel {
  /// <summary>
  /// <p>Represents a web page in an _external_ RD model.</p>
  /// </summary>
  [PublicAPI]
  public sealed class RdPageInfo : RdBindableBase {
    /// <summary>
    /// Three reactive string properties, each encoded with the library's string delegates.
    /// </summary>
    [NotNull] private readonly RdProperty<string> _Url;
    [NotNull] private readonly RdProperty<string> _Title;
    [NotNull] private readonly RdProperty<string> _IconUrl;
  
    /// <summary>
    /// PageId is a plain string, fixed at construction and sent only through Write and Read, unlike
    /// the reactive properties.
    /// </summary>
    [NotNull] public string PageId { get; private set; }
    [NotNull] public IViewableProperty<string> Url => _Url;
    [NotNull] public IViewableProperty<string> Title => _Title;
    [NotNull] public IViewableProperty<string> IconUrl => _IconUrl;
  
    /// <summary>
    /// Shared by the public constructor and by Read, so new and decoded pages get the same null
    /// checks and child registration.
    /// </summary>
    private RdPageInfo([NotNull] string pageId, [NotNull] RdProperty<string> url, [NotNull] RdProperty<string> title, [NotNull] RdProperty<string> iconUrl)
    {
      // A null argument throws ArgumentNullException before any field is assigned.
      if (pageId == null) throw new ArgumentNullException("pageId");
      if (url == null) throw new ArgumentNullException("url");
      if (title == null) throw new ArgumentNullException("title");
      if (iconUrl == null) throw new ArgumentNullException("iconUrl");
      
      PageId = pageId;
      _Url = url;
      _Title = title;
      _IconUrl = iconUrl;
      
      // Set here rather than at each construction site, so properties built fresh and properties
      // read from the stream behave alike.
      _Url.OptimizeNested = true;
      _Title.OptimizeNested = true;
      _IconUrl.OptimizeNested = true;
      
      // Registering each property by name makes it bind together with the page; a property left
      // out would not be connected.
      BindableChildren.Add(new KeyValuePair<string, object>("url", _Url));
      BindableChildren.Add(new KeyValuePair<string, object>("title", _Title));
      BindableChildren.Add(new KeyValuePair<string, object>("iconUrl", _IconUrl));
    }
    
    /// <summary>
    /// Creates a new page whose three properties use the same string delegates that Read passes.
    /// </summary>
    public RdPageInfo([NotNull] string pageId) : this(
      pageId,
      new RdProperty<string>(JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString),
      new RdProperty<string>(JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString),
      new RdProperty<string>(JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString)
    )
    {}
    
    /// <summary>
    /// Prints the page id and then each property, in the order they are declared.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("RdPageInfo (");
      using (printer.IndentCookie()) {
        printer.Print("pageId = "); PageId.PrintEx(printer); printer.Println();
        printer.Print("url = "); _Url.PrintEx(printer); printer.Println();
        printer.Print("title = "); _Title.PrintEx(printer); printer.Println();
        printer.Print("iconUrl = "); _IconUrl.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    
    /// <summary>
    /// Decodes id, pageId, url, title and iconUrl in the same order Write encodes them; swapping
    /// any two would misread the stream.
    /// </summary>
    public static CtxReadDelegate<RdPageInfo> Read = (SerializationCtx ctx, UnsafeReader reader) =>
    {
      // The id comes first and is reapplied through WithId, so the decoded page keeps its
      // identity.
      var id = RdId.Read(reader);
      var pageId = reader.ReadString();
      var url = RdProperty<string>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString);
      var title = RdProperty<string>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString);
      var iconUrl = RdProperty<string>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString);
      return new RdPageInfo(pageId, url, title, iconUrl).WithId(id);
    };
    
    /// <summary>
    /// Mirror of Read; a field added here must be read at the same position there.
    /// </summary>
    public static CtxWriteDelegate<RdPageInfo> Write = (SerializationCtx ctx, UnsafeWriter writer, RdPageInfo value) =>
    {
      // Writes the page's own id before its data, matching the first step of Read.
      value.RdId.Write(writer);
      writer.Write(value.PageId);
      RdProperty<string>.Write(ctx, writer, value._Url);
      RdProperty<string>.Write(ctx, writer, value._Title);
      RdProperty<string>.Write(ctx, writer, value._IconUrl);
    };
  }
}
