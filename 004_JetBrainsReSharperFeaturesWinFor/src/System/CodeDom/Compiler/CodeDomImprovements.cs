/*
 * Extends IndentedTextWriter so its tab string is readable and its current indentation can be
 * written straight to the inner writer. Indentation builds the text for a fixed level from such a
 * writer's tab string.
 */
using System.IO;

namespace System.CodeDom.Compiler
{
  internal sealed class ExposedTabStringIndentedTextWriter : IndentedTextWriter
  {
    public ExposedTabStringIndentedTextWriter(TextWriter writer, string tabString)
      : base(writer, tabString)
    {
      TabString = tabString;
    }

    /// <summary>
    /// Writes Indent copies of TabString to InnerWriter directly, bypassing the indented writer's
    /// own Write.
    /// </summary>
    internal void InternalOutputTabs()
    {
      var textWriter = InnerWriter;
      for (var index = 0; index < Indent; ++index)
        textWriter.Write(TabString);
    }

    internal string TabString { get; }
  }

  internal sealed class Indentation
  {
    internal Indentation(ExposedTabStringIndentedTextWriter writer, int indent)
    {
      _writer = writer;
      _indent = indent;
    }

    internal string IndentationString
    {
      get
      {
        // Levels 1 to 4 are built once and cached in _s. Any other level is rebuilt on every read:
        // 6 gives six copies, 0 gives an empty string, and a negative level throws
        // OverflowException when the array is created.
        if (_s != null) return _s;
        var tabString = _writer.TabString;
        string[] strArray;
        switch (_indent)
        {
          case 1:
            _s = tabString;
            break;
          case 2:
            _s = tabString + tabString;
            break;
          case 3:
            _s = tabString + tabString + tabString;
            break;
          case 4:
            _s = tabString + tabString + tabString + tabString;
            break;
          default:
            strArray = new string[_indent];
            for (var index = 0; index < strArray.Length; ++index)
              strArray[index] = tabString;

            return string.Concat(strArray);
        }

        return _s;
      }
    }

    private readonly ExposedTabStringIndentedTextWriter _writer;
    private readonly int _indent;
    private string _s;
  }
}
