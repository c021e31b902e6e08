using System.Linq;
using DPA.Core.Highlighters;
using DPA.Core.PsiComponents;
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.TextControl;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace DPA.Core.Presentation.Impl
{
  public partial class HighlightingService
  {
    /// <summary>
    /// One gutter mark a line, over the line of the frame's first text: a frame whose text starts on a line that
    /// already has a mark joins that mark's frame infos, else a new mark is placed with a hover handler that shows the
    /// marks' exact ranges.
    /// </summary>
    private void AddGutterMark(FrameInfoInDocument frameInfoInDocument, IDocumentMarkup markup, Int32<DocLine> firstLine, TextRange textRange, ITextControl textControl)
    {
      var document = markup.Document;
      var lineRange = new TextRange(document.GetLineStartOffset(firstLine), document.GetLineEndOffsetNoLineBreak(firstLine));
      var existing = markup.GetHighlightersEnumerable(DpaGutterKey).FirstOrDefault(highlighter => highlighter.IsValid && highlighter.Range == lineRange);
      if (existing != null)
      {
        existing.GetHighlighting<FrameInfosGutterHighlighting>().AddFrameInfo(frameInfoInDocument);
        return;
      }

      var gutterHighlighting = new FrameInfosGutterHighlighting(frameInfoInDocument, frameInfoInDocument.Marker, myReanalyzeAction,
        myHighlightingSettingsService, myFilterByStackFrame, mySuppressActionsGenerator,
        highlighting => new HoverHandler(markup, highlighting, myHighlightingSettingsService.HighlightingsEnabled), textControl);
      markup.AddHighlighterRegistered(DpaGutterKey, lineRange, AreaType.LINE, HighlighterLayer.IDE_TOP, HighlighterIds.Gutter,
        null, myHighlightingTooltipProvider, null, new UserDataWrapper(gutterHighlighting));
      ourLogger.Trace($"Add new gutter mark: {lineRange} for frame range {textRange}");
    }
  }
}
