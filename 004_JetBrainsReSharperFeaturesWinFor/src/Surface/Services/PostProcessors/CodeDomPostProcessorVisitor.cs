/*
 * Post-processes a generated CodeDom compile unit in place. The visitor hands each code object it
 * reaches to one CodeObjectProcessor, and that processor runs every registered action on the
 * object.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.PostProcessors
{
  public class CodeDomPostProcessorVisitor : WinFormsCodeDomVisitorBase<CodeObjectProcessor>
  {
    public override void VisitCodeObject(CodeObject codeObject, CodeObjectProcessor context)
    {
      context.Process(codeObject);
    }
  }

  public class CodeObjectProcessor
  {
    private readonly List<Action<CodeObject>> myProcessors = new List<Action<CodeObject>>();

    public void Process(CodeObject codeObject)
    {
      // Actions run in the order they were registered, and each one sees the changes made by the
      // actions before it.
      foreach (var processor in myProcessors)
      {
        processor(codeObject);
      }
    }

    public void AddProcessor(Action<CodeObject> processor)
    {
      myProcessors.Add(processor);
    }
  }

  public class JetDesignerCompileUnitPostProcessor : IJetDesignerUnitPostProcessor
  {
    private readonly CodeObjectProcessor myProcessor;

    public JetDesignerCompileUnitPostProcessor(CodeObjectProcessor processor)
    {
      myProcessor = processor;
    }

    /// <summary>
    /// The unit is changed in place, and the same instance is returned rather than a copy. Actions
    /// must be added to the processor before this runs to have any effect.
    /// </summary>
    public CodeCompileUnit Process(CodeCompileUnit unit)
    {
      var visitor = new CodeDomPostProcessorVisitor();
      visitor.VisitCodeCompileUnit(unit, myProcessor);
      return unit;
    }
  }
}
