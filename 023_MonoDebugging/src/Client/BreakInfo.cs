/*
 * Defines two breakpoint kinds built on Breakpoint: a line breakpoint tied to a source path, line
 * and column, and a method breakpoint named by a CLR type name and a method name. A line
 * breakpoint keeps the line and column it was created with. Internal setters can later give it
 * adjusted values, and from then on its Line and Column getters return those instead. Extra data
 * objects can be attached to a line breakpoint and found again by type through the
 * LineBreakpointUtils extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util.Collections;
using JetBrains.Lifetimes;
using Debugger.Common.PathResolution;

namespace Mono.Debugging.Client
{
  public class LineBreakpoint : Breakpoint
  {
    private int myLine;
    public bool IsSolutionFile { get; }
    public bool IsMultiMethodBreakpoint { get; }
    public int OriginalColumn { get; private set; }
    
    public int Column
    {
      // -1 means no adjustment has been set. For example, original column 5 with no adjustment
      // reads 5, and after SetAdjustedColumn(8) it reads 8.
      get => myAdjustedColumn != -1 ? myAdjustedColumn : OriginalColumn;
      private set => OriginalColumn = value;
    }

    private int myAdjustedColumn = -1;
    private int myAdjustedLine = -1;
    public int Line
    {
      get => myAdjustedLine != -1 ? myAdjustedLine : myLine;
      private set => myLine = value;
    }
    public IUserDebugPath FileName { get; }
    
    /// <summary>
    /// Stays null until the first PutData call, so breakpoints without extra data allocate no list.
    /// AdditionalData returns an empty sequence in that case.
    /// </summary>
    private List<IBreakpointAdditionalData> myAdditionalData;
    public IEnumerable<IBreakpointAdditionalData> AdditionalData => myAdditionalData ?? EnumerableCollection<IBreakpointAdditionalData>.Empty;

    public LineBreakpoint(Lifetime lifetime, IUserDebugPath fileName, int line, int column, bool isSolutionFile,
      bool isMultiMethodBreakpoint) : base(lifetime)
    {
      IsSolutionFile = isSolutionFile;
      FileName = fileName;
      // Both private setters write the original values, and the adjusted fields stay -1 until
      // SetAdjustedColumn or SetAdjustedLine is called.
      Column = column;
      Line = line;
      IsMultiMethodBreakpoint = isMultiMethodBreakpoint;
      myAdditionalData = null;
    }

    /// <summary>
    /// Use <see cref="LineBreakpoint.Column"/> to get both original and adjusted
    /// </summary>
    internal void SetAdjustedColumn(int newColumn)
    {
      myAdjustedColumn = newColumn;
    }

    /// <summary>
    /// Use <see cref="LineBreakpoint.Line"/> to get both original and adjusted
    /// </summary>
    internal void SetAdjustedLine(int newLine)
    {
      myAdjustedLine = newLine;
    }

    public override string ToString()
    {
      return $"{FileName.Path}:{Line},{Column}";
    }

    /// <summary>
    /// Entries are appended in order, and several of the same type are all kept.
    /// TryGetAdditionalData returns only the first entry of the requested type.
    /// </summary>
    public void PutData(IBreakpointAdditionalData additionalData)
    {
      if(myAdditionalData == null)
        myAdditionalData = new List<IBreakpointAdditionalData>();
      
      myAdditionalData.Add(additionalData);
    }
  }

  public static class LineBreakpointUtils
  {
    /// <summary>
    /// Unlike TryGetAdditionalData, this throws InvalidOperationException instead of returning null
    /// when no attached entry is of type T.
    /// </summary>
    public static T GetAdditionalData<T>(this LineBreakpoint line)
      where T : IBreakpointAdditionalData
    {
      var data = line.TryGetAdditionalData<T>();

      if (data == null)
        throw new InvalidOperationException($"Couldn't find {typeof(T)} additional data");

      return data;
    }

    [CanBeNull]
    public static T TryGetAdditionalData<T>(this LineBreakpoint line)
      where T : IBreakpointAdditionalData
    {
      return line.AdditionalData.OfType<T>().FirstOrDefault();
    }
  }

  public class MethodBreakpoint : Breakpoint
  {
    public string ClrTypeName { get; }
    public string MethodName { get; }

    public MethodBreakpoint(Lifetime lifetime, string clrTypeName, string methodName) : base(lifetime)
    {
      ClrTypeName = clrTypeName;
      MethodName = methodName;
    }

    public override string ToString()
    {
      return $"ClrTypeName: {ClrTypeName}, MethodName: {MethodName}";
    }
  }
}
