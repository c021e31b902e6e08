using System;
using System.CodeDom;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.PostProcessors
{
  public class WinFormsCodeDomVisitorBase<TContext>
  {
    /// <summary>
    /// Empty hook reached on entry to almost every node that derives from CodeObject. When a node
    /// arrives through one of the three dispatchers, the dispatcher calls this hook and then the
    /// specific handler calls it again on the same object. An override here therefore sees those
    /// nodes twice, and nodes reached by a direct call only once.
    /// </summary>
    public virtual void VisitCodeObject(CodeObject codeObject, TContext context)
    {
    }

    /// <summary>
    /// The compile unit must not be null, because this method reads Namespaces without the null
    /// check that every other handler starts with.
    /// </summary>
    public virtual void VisitCodeCompileUnit(CodeCompileUnit codeCompileUnit, TContext context)
    {
      VisitCodeObject(codeCompileUnit, context);

      // Each namespace is visited in collection order, and an empty collection simply yields no
      // calls.
      foreach (CodeNamespace namespaces in codeCompileUnit.Namespaces)
      {
        VisitCodeNamespace(namespaces, context);
      }
    }

    /// <summary>
    /// Walks the top-level types inline instead of passing them to VisitCodeTypeDeclaration. For
    /// those types only base types and members are visited: the type object is not handed to
    /// VisitCodeObject and its type parameters are not walked here. VisitCodeTypeDeclaration is
    /// reached only for nested types, through the member switch.
    /// </summary>
    public virtual void VisitCodeNamespace(CodeNamespace ns, TContext context)
    {
      if (ns == null)
        return;

      VisitCodeObject(ns, context);

      foreach (CodeTypeDeclaration type in ns.Types)
      {
        // Base types come before members, so a handler for type references runs for a class's base
        // list before any of its fields or methods are visited.
        foreach (CodeTypeReference baseType in type.BaseTypes)
        {
          VisitCodeTypeReference(baseType, context);
        }

        foreach (CodeTypeMember member in type.Members)
        {
          VisitCodeTypeMember(member, context);
        }
      }
    }

    /// <summary>
    /// Routes a member to the handler for its concrete type after the generic hook has run. A
    /// member type not listed in the switch gets only the VisitCodeObject call.
    /// </summary>
    public virtual void VisitCodeTypeMember(CodeTypeMember nsTypeMember, TContext context)
    {
      if (nsTypeMember == null)
        return;

      VisitCodeObject(nsTypeMember, context);

      // Case order matters because pattern cases match subclasses. CodeEntryPointMethod,
      // CodeConstructor and CodeTypeConstructor all derive from CodeMemberMethod, and
      // CodeTypeDelegate derives from CodeTypeDeclaration, so each is tested before its base type.
      // Moving the CodeMemberMethod or CodeTypeDeclaration case up would send those members down
      // the wrong branch.
      switch (nsTypeMember)
      {
        case CodeMemberEvent codeMemberEvent:
          VisitCodeMemberEvent(codeMemberEvent, context);
          break;
        case CodeEntryPointMethod codeEntryPointMethod:
          VisitCodeEntryPointMethod(codeEntryPointMethod, context);
          break;
        case CodeConstructor codeConstructor:
          VisitCodeConstructor(codeConstructor, context);
          break;
        case CodeMemberField codeMemberField:
          VisitCodeMemberField(codeMemberField, context);
          break;
        case CodeTypeConstructor codeTypeConstructor:
          VisitCodeTypeConstructor(codeTypeConstructor, context);
          break;
        case CodeMemberMethod codeMemberMethod:
          VisitCodeMemberMethod(codeMemberMethod, context);
          break;
        case CodeMemberProperty codeMemberProperty:
          VisitCodeMemberProperty(codeMemberProperty, context);
          break;
        case CodeSnippetTypeMember codeSnippetTypeMember:
          VisitCodeSnippetTypeMember(codeSnippetTypeMember, context);
          break;
        case CodeTypeDelegate codeTypeDelegate:
          VisitCodeTypeDelegate(codeTypeDelegate, context);
          break;
        // A nested type declaration is itself a CodeTypeMember, which is how the walk reaches
        // types nested inside other types.
        case CodeTypeDeclaration codeTypeDeclaration:
          VisitCodeTypeDeclaration(codeTypeDeclaration, context);
          break;
      }
    }

    /// <summary>
    /// Dispatches an expression to its specific handler after the generic hook. An expression of a
    /// type not listed in the switch stops here with only the VisitCodeObject call. The null guard
    /// matters because many optional expression slots, such as initializers and targets, are passed
    /// in directly and may be null.
    /// </summary>
    public virtual void VisitCodeExpression(CodeExpression expression, TContext context)
    {
      if (expression == null)
        return;

      VisitCodeObject(expression, context);

      switch (expression)
      {
        case CodeArgumentReferenceExpression codeArgumentReferenceExpression:
          VisitCodeArgumentReferenceExpression(codeArgumentReferenceExpression, context);
          break;
        case CodeArrayCreateExpression codeArrayCreateExpression:
          VisitCodeArrayCreateExpression(codeArrayCreateExpression, context);
          break;
        case CodeArrayIndexerExpression codeArrayIndexerExpression:
          VisitCodeArrayIndexerExpression(codeArrayIndexerExpression, context);
          break;
        case CodeBaseReferenceExpression codeBaseReferenceExpression:
          VisitCodeBaseReferenceExpression(codeBaseReferenceExpression, context);
          break;
        case CodeBinaryOperatorExpression codeBinaryOperatorExpression:
          VisitCodeBinaryOperatorExpression(codeBinaryOperatorExpression, context);
          break;
        case CodeCastExpression codeCastExpression:
          VisitCodeCastExpression(codeCastExpression, context);
          break;
        case CodeDefaultValueExpression codeDefaultValueExpression:
          VisitCodeDefaultValueExpression(codeDefaultValueExpression, context);
          break;
        case CodeDelegateCreateExpression codeDelegateCreateExpression:
          VisitCodeDelegateCreateExpression(codeDelegateCreateExpression, context);
          break;
        case CodeDelegateInvokeExpression codeDelegateInvokeExpression:
          VisitCodeDelegateInvokeExpression(codeDelegateInvokeExpression, context);
          break;
        case CodeDirectionExpression codeDirectionExpression:
          VisitCodeDirectionExpression(codeDirectionExpression, context);
          break;
        case CodeEventReferenceExpression codeEventReferenceExpression:
          VisitCodeEventReferenceExpression(codeEventReferenceExpression, context);
          break;
        case CodeFieldReferenceExpression codeFieldReferenceExpression:
          VisitCodeFieldReferenceExpression(codeFieldReferenceExpression, context);
          break;
        case CodeIndexerExpression codeIndexerExpression:
          VisitCodeIndexerExpression(codeIndexerExpression, context);
          break;
        case CodeMethodInvokeExpression codeMethodInvokeExpression:
          VisitCodeMethodInvokeExpression(codeMethodInvokeExpression, context);
          break;
        case CodeMethodReferenceExpression codeMethodReferenceExpression:
          VisitCodeMethodReferenceExpression(codeMethodReferenceExpression, context);
          break;
        case CodeObjectCreateExpression codeObjectCreateExpression:
          VisitCodeObjectCreateExpression(codeObjectCreateExpression, context);
          break;
        // Parameter declarations can also be reached without this dispatcher, directly from
        // methods, properties and delegates. On that path VisitCodeObject sees the parameter once
        // instead of twice.
        case CodeParameterDeclarationExpression codeParameterDeclarationExpression:
          VisitCodeParameterDeclarationExpression(codeParameterDeclarationExpression, context);
          break;
        case CodePrimitiveExpression codePrimitiveExpression:
          VisitCodePrimitiveExpression(codePrimitiveExpression, context);
          break;
        case CodePropertyReferenceExpression codePropertyReferenceExpression:
          VisitCodePropertyReferenceExpression(codePropertyReferenceExpression, context);
          break;
        case CodePropertySetValueReferenceExpression codePropertySetValueReferenceExpression:
          VisitCodePropertySetValueReferenceExpression(codePropertySetValueReferenceExpression, context);
          break;
        case CodeSnippetExpression codeSnippetExpression:
          VisitCodeSnippetExpression(codeSnippetExpression, context);
          break;
        case CodeThisReferenceExpression codeThisReferenceExpression:
          VisitCodeThisReferenceExpression(codeThisReferenceExpression, context);
          break;
        case CodeTypeOfExpression codeTypeOfExpression:
          VisitCodeTypeOfExpression(codeTypeOfExpression, context);
          break;
        case CodeTypeReferenceExpression codeTypeReferenceExpression:
          VisitCodeTypeReferenceExpression(codeTypeReferenceExpression, context);
          break;
        case CodeVariableReferenceExpression codeVariableReferenceExpression:
          VisitCodeVariableReferenceExpression(codeVariableReferenceExpression, context);
          break;
      }
    }

    /// <summary>
    /// Reached for nested types through the member switch. Unlike the inline loop in
    /// VisitCodeNamespace, this path also hands the type to the hook and walks its type parameters
    /// after base types and members.
    /// </summary>
    public virtual void VisitCodeTypeDeclaration(CodeTypeDeclaration codeTypeDeclaration, TContext context)
    {
      if (codeTypeDeclaration == null)
        return;

      VisitCodeObject(codeTypeDeclaration, context);

      foreach (CodeTypeReference baseType in codeTypeDeclaration.BaseTypes)
      {
        VisitCodeTypeReference(baseType, context);
      }

      foreach (CodeTypeMember member in codeTypeDeclaration.Members)
      {
        VisitCodeTypeMember(member, context);
      }

      foreach (CodeTypeParameter typeParameter in codeTypeDeclaration.TypeParameters)
      {
        VisitCodeTypeParameter(typeParameter, context);
      }
    }

    /// <summary>
    /// Constraints are walked as type references and custom attributes through
    /// VisitCodeAttributeDeclaration, so attribute argument expressions are also reached from here.
    /// </summary>
    public virtual void VisitCodeTypeParameter(CodeTypeParameter typeParameter, TContext context)
    {
      if (typeParameter == null)
        return;

      VisitCodeObject(typeParameter, context);

      foreach (CodeTypeReference constraint in typeParameter.Constraints)
      {
        VisitCodeTypeReference(constraint, context);
      }

      foreach (CodeAttributeDeclaration customAttribute in typeParameter.CustomAttributes)
      {
        VisitCodeAttributeDeclaration(customAttribute, context);
      }
    }

    /// <summary>
    /// Makes no VisitCodeObject call because CodeAttributeDeclaration is not a CodeObject. The
    /// attribute's name and AttributeType are not visited; only its arguments are.
    /// </summary>
    public virtual void VisitCodeAttributeDeclaration(CodeAttributeDeclaration typeParameterCustomAttribute,
      TContext context)
    {
      if (typeParameterCustomAttribute == null)
        return;

      foreach (CodeAttributeArgument argument in typeParameterCustomAttribute.Arguments)
      {
        VisitCodeAttributeArgument(argument, context);
      }
    }

    /// <summary>
    /// CodeAttributeArgument is also not a CodeObject, so the only thing that reaches the visitor
    /// is its Value expression, routed through the expression dispatcher.
    /// </summary>
    public virtual void VisitCodeAttributeArgument(CodeAttributeArgument argument, TContext context)
    {
      if (argument == null)
        return;

      VisitCodeExpression(argument.Value, context);
    }

    /// <summary>
    /// Recurses through generic arguments and array element types. For a reference to
    /// List&lt;int[]&gt;, this visits List, then the argument int[], then that argument's element
    /// type int, and then List's element type, which is null and returns at once.
    /// </summary>
    public virtual void VisitCodeTypeReference(CodeTypeReference baseType, TContext context)
    {
      if (baseType == null)
        return;

      VisitCodeObject(baseType, context);

      foreach (CodeTypeReference typeArgument in baseType.TypeArguments)
      {
        VisitCodeTypeReference(typeArgument, context);
      }

      // ArrayElementType is null for a non-array reference, so the null guard at the top ends the
      // recursion.
      VisitCodeTypeReference(baseType.ArrayElementType, context);
    }

    /// <summary>
    /// A delegate type goes only to this handler, not to VisitCodeTypeDeclaration, so only its
    /// parameters and return type are walked.
    /// </summary>
    public virtual void VisitCodeTypeDelegate(CodeTypeDelegate codeTypeDelegate, TContext context)
    {
      if (codeTypeDelegate == null)
        return;

      VisitCodeObject(codeTypeDelegate, context);

      foreach (CodeParameterDeclarationExpression parameter in codeTypeDelegate.Parameters)
      {
        VisitCodeParameterDeclarationExpression(parameter, context);
      }

      VisitCodeTypeReference(codeTypeDelegate.ReturnType, context);
    }

    /// <summary>
    /// Snippet members hold raw source text with no child nodes, so the hook call is the whole
    /// visit.
    /// </summary>
    public virtual void VisitCodeSnippetTypeMember(CodeSnippetTypeMember codeSnippetTypeMember, TContext context)
    {
      if (codeSnippetTypeMember == null)
        return;

      VisitCodeObject(codeSnippetTypeMember, context);
    }

    /// <summary>
    /// Visits parameters, then Type, then getter statements, then implemented interface types, then
    /// the explicit interface type. SetStatements are not passed to any handler from here.
    /// </summary>
    public virtual void VisitCodeMemberProperty(CodeMemberProperty codeMemberProperty, TContext context)
    {
      if (codeMemberProperty == null)
        return;

      VisitCodeObject(codeMemberProperty, context);

      foreach (CodeParameterDeclarationExpression parameter in codeMemberProperty.Parameters)
      {
        VisitCodeParameterDeclarationExpression(parameter, context);
      }

      VisitCodeTypeReference(codeMemberProperty.Type, context);

      foreach (CodeStatement statement in codeMemberProperty.GetStatements)
      {
        VisitCodeStatement(statement, context);
      }

      foreach (CodeTypeReference implementationType in codeMemberProperty.ImplementationTypes)
      {
        VisitCodeTypeReference(implementationType, context);
      }

      // PrivateImplementationType is null unless the property is an explicit interface
      // implementation; the null guard in VisitCodeTypeReference handles that case.
      VisitCodeTypeReference(codeMemberProperty.PrivateImplementationType, context);
    }

    /// <summary>
    /// Every branch here goes to a handler that calls VisitCodeObject again, so a statement reached
    /// through this dispatcher meets the hook twice. A statement type not listed gets only the
    /// first call.
    /// </summary>
    public virtual void VisitCodeStatement(CodeStatement statement, TContext context)
    {
      if (statement == null)
        return;

      VisitCodeObject(statement, context);

      switch (statement)
      {
        case CodeAssignStatement codeAssignStatement:
          VisitCodeAssignStatement(codeAssignStatement, context);
          break;
        case CodeAttachEventStatement codeAttachEventStatement:
          VisitCodeAttachEventStatement(codeAttachEventStatement, context);
          break;
        case CodeCommentStatement codeCommentStatement:
          VisitCodeCommentStatement(codeCommentStatement, context);
          break;
        case CodeConditionStatement codeConditionStatement:
          VisitCodeConditionStatement(codeConditionStatement, context);
          break;
        case CodeExpressionStatement codeExpressionStatement:
          VisitCodeExpressionStatement(codeExpressionStatement, context);
          break;
        case CodeGotoStatement codeGotoStatement:
          VisitCodeGotoStatement(codeGotoStatement, context);
          break;
        case CodeIterationStatement codeIterationStatement:
          VisitCodeIterationStatement(codeIterationStatement, context);
          break;
        case CodeLabeledStatement codeLabeledStatement:
          VisitCodeLabeledStatement(codeLabeledStatement, context);
          break;
        case CodeMethodReturnStatement codeMethodReturnStatement:
          VisitCodeMethodReturnStatement(codeMethodReturnStatement, context);
          break;
        case CodeRemoveEventStatement codeRemoveEventStatement:
          VisitCodeRemoveEventStatement(codeRemoveEventStatement, context);
          break;
        case CodeSnippetStatement codeSnippetStatement:
          VisitCodeSnippetStatement(codeSnippetStatement, context);
          break;
        case CodeThrowExceptionStatement codeThrowExceptionStatement:
          VisitCodeThrowExceptionStatement(codeThrowExceptionStatement, context);
          break;
        case CodeTryCatchFinallyStatement codeTryCatchFinallyStatement:
          VisitCodeTryCatchFinallyStatement(codeTryCatchFinallyStatement, context);
          break;
        case CodeVariableDeclarationStatement codeVariableDeclarationStatement:
          VisitCodeVariableDeclarationStatement(codeVariableDeclarationStatement, context);
          break;
      }
    }

    public virtual void VisitCodeVariableDeclarationStatement(
      CodeVariableDeclarationStatement codeVariableDeclarationStatement, TContext context)
    {
      if (codeVariableDeclarationStatement == null)
        return;

      VisitCodeObject(codeVariableDeclarationStatement, context);

      VisitCodeTypeReference(codeVariableDeclarationStatement.Type, context);
      // InitExpression is null for a declaration without an initializer; VisitCodeExpression
      // returns at once in that case.
      VisitCodeExpression(codeVariableDeclarationStatement.InitExpression, context);
    }

    /// <summary>
    /// The walk order differs from source order: catch clauses first, then finally statements, and
    /// the try block last. An override that depends on seeing nodes in source order cannot rely on
    /// this method for that.
    /// </summary>
    public virtual void VisitCodeTryCatchFinallyStatement(CodeTryCatchFinallyStatement codeTryCatchFinallyStatement,
      TContext context)
    {
      if (codeTryCatchFinallyStatement == null)
        return;

      VisitCodeObject(codeTryCatchFinallyStatement, context);

      foreach (CodeCatchClause catchClauses in codeTryCatchFinallyStatement.CatchClauses)
      {
        VisitCodeCatchClause(catchClauses, context);
      }

      foreach (CodeStatement finallyStatement in codeTryCatchFinallyStatement.FinallyStatements)
      {
        VisitCodeStatement(finallyStatement, context);
      }

      foreach (CodeStatement tryStatement in codeTryCatchFinallyStatement.TryStatements)
      {
        VisitCodeStatement(tryStatement, context);
      }
    }

    /// <summary>
    /// Makes no VisitCodeObject call because CodeCatchClause is not a CodeObject. The clause body
    /// is walked before the caught exception type.
    /// </summary>
    public virtual void VisitCodeCatchClause(CodeCatchClause catchClause, TContext context)
    {
      if (catchClause == null)
        return;

      foreach (CodeStatement statement in catchClause.Statements)
      {
        VisitCodeStatement(statement, context);
      }

      VisitCodeTypeReference(catchClause.CatchExceptionType, context);
    }

    public virtual void VisitCodeThrowExceptionStatement(CodeThrowExceptionStatement codeThrowExceptionStatement,
      TContext context)
    {
      if (codeThrowExceptionStatement == null)
        return;

      VisitCodeObject(codeThrowExceptionStatement, context);

      // ToThrow is null for a bare rethrow and is then skipped by the expression null guard.
      VisitCodeExpression(codeThrowExceptionStatement.ToThrow, context);
    }

    /// <summary>
    /// Snippet statements carry only literal text, so there is nothing below them to walk.
    /// </summary>
    public virtual void VisitCodeSnippetStatement(CodeSnippetStatement codeSnippetStatement, TContext context)
    {
      if (codeSnippetStatement == null)
        return;

      VisitCodeObject(codeSnippetStatement, context);
    }

    public virtual void VisitCodeRemoveEventStatement(CodeRemoveEventStatement codeRemoveEventStatement,
      TContext context)
    {
      if (codeRemoveEventStatement == null)
        return;

      VisitCodeObject(codeRemoveEventStatement, context);

      // Calls the event-reference handler directly instead of going through VisitCodeExpression.
      // The event reference therefore reaches VisitCodeObject only once, while the listener, which
      // goes through the dispatcher, reaches it twice.
      VisitCodeEventReferenceExpression(codeRemoveEventStatement.Event, context);
      VisitCodeExpression(codeRemoveEventStatement.Listener, context);
    }

    public virtual void VisitCodeMethodReturnStatement(CodeMethodReturnStatement codeMethodReturnStatement,
      TContext context)
    {
      if (codeMethodReturnStatement == null)
        return;

      VisitCodeObject(codeMethodReturnStatement, context);

      // Expression is null for a return without a value; the expression null guard absorbs it.
      VisitCodeExpression(codeMethodReturnStatement.Expression, context);
    }

    public virtual void VisitCodeLabeledStatement(CodeLabeledStatement codeLabeledStatement, TContext context)
    {
      if (codeLabeledStatement == null)
        return;

      VisitCodeObject(codeLabeledStatement, context);

      // The labeled Statement may be null when a label stands alone; VisitCodeStatement returns in
      // that case.
      VisitCodeStatement(codeLabeledStatement.Statement, context);
    }

    public virtual void VisitCodeIterationStatement(CodeIterationStatement codeIterationStatement, TContext context)
    {
      if (codeIterationStatement == null)
        return;

      VisitCodeObject(codeIterationStatement, context);

      // Order is body, increment, init, then test expression, which is not execution order.
      // IncrementStatement and InitStatement may be null, and VisitCodeStatement returns on null.
      foreach (CodeStatement statement in codeIterationStatement.Statements)
      {
        VisitCodeStatement(statement, context);
      }

      VisitCodeStatement(codeIterationStatement.IncrementStatement, context);
      VisitCodeStatement(codeIterationStatement.InitStatement, context);
      VisitCodeExpression(codeIterationStatement.TestExpression, context);
    }

    /// <summary>
    /// A goto holds only a label name, not a node, so nothing below it is visited.
    /// </summary>
    public virtual void VisitCodeGotoStatement(CodeGotoStatement codeGotoStatement, TContext context)
    {
      if (codeGotoStatement == null)
        return;

      VisitCodeObject(codeGotoStatement, context);
    }

    public virtual void VisitCodeExpressionStatement(CodeExpressionStatement codeExpressionStatement, TContext context)
    {
      if (codeExpressionStatement == null)
        return;

      VisitCodeObject(codeExpressionStatement, context);

      VisitCodeExpression(codeExpressionStatement.Expression, context);
    }

    public virtual void VisitCodeConditionStatement(CodeConditionStatement codeConditionStatement, TContext context)
    {
      if (codeConditionStatement == null)
        return;

      VisitCodeObject(codeConditionStatement, context);

      // The condition is visited first, then the false branch, and the true branch last. That is
      // the reverse of the usual source order for the two branches.
      VisitCodeExpression(codeConditionStatement.Condition, context);

      foreach (CodeStatement statement in codeConditionStatement.FalseStatements)
      {
        VisitCodeStatement(statement, context);
      }

      foreach (CodeStatement statement in codeConditionStatement.TrueStatements)
      {
        VisitCodeStatement(statement, context);
      }
    }

    public virtual void VisitCodeCommentStatement(CodeCommentStatement codeCommentStatement, TContext context)
    {
      if (codeCommentStatement == null)
        return;

      VisitCodeObject(codeCommentStatement, context);
    }

    /// <summary>
    /// The event reference is walked first for an attach statement, then its Listener expression,
    /// as in the remove-event handler.
    /// </summary>
    public virtual void VisitCodeAttachEventStatement(CodeAttachEventStatement codeAttachEventStatement,
      TContext context)
    {
      if (codeAttachEventStatement == null)
        return;

      VisitCodeObject(codeAttachEventStatement, context);

      // Calling the event-reference handler directly means the hook sees the event reference once,
      // unlike the listener expression.
      VisitCodeEventReferenceExpression(codeAttachEventStatement.Event, context);
      VisitCodeExpression(codeAttachEventStatement.Listener, context);
    }

    public virtual void VisitCodeAssignStatement(CodeAssignStatement codeAssignStatement, TContext context)
    {
      if (codeAssignStatement == null)
        return;

      VisitCodeObject(codeAssignStatement, context);

      // The assignment target is walked before the assigned value, so a handler reached from Left
      // runs before any handler reached from Right.
      VisitCodeExpression(codeAssignStatement.Left, context);
      VisitCodeExpression(codeAssignStatement.Right, context);
    }

    /// <summary>
    /// Reached only for plain methods. Entry points, constructors and type constructors take their
    /// own branches in the member switch and skip this body walk. The method's ReturnType is not
    /// visited here; only attributes on the return value are.
    /// </summary>
    public virtual void VisitCodeMemberMethod(CodeMemberMethod codeMemberMethod, TContext context)
    {
      if (codeMemberMethod == null)
        return;

      VisitCodeObject(codeMemberMethod, context);

      foreach (CodeParameterDeclarationExpression parameter in codeMemberMethod.Parameters)
      {
        VisitCodeParameterDeclarationExpression(parameter, context);
      }

      foreach (CodeTypeReference implementationType in codeMemberMethod.ImplementationTypes)
      {
        VisitCodeTypeReference(implementationType, context);
      }

      foreach (CodeStatement statement in codeMemberMethod.Statements)
      {
        VisitCodeStatement(statement, context);
      }

      foreach (CodeTypeParameter typeParameter in codeMemberMethod.TypeParameters)
      {
        VisitCodeTypeParameter(typeParameter, context);
      }

      // PrivateImplementationType is null for methods that are not explicit interface
      // implementations, and the type-reference null guard absorbs that.
      VisitCodeTypeReference(codeMemberMethod.PrivateImplementationType, context);

      foreach (CodeAttributeDeclaration typeParameter in codeMemberMethod.ReturnTypeCustomAttributes)
      {
        VisitCodeAttributeDeclaration(typeParameter, context);
      }
    }

    /// <summary>
    /// A static constructor gets only the hook call here, so its statements reach no handler from
    /// this class.
    /// </summary>
    public virtual void VisitCodeTypeConstructor(CodeTypeConstructor codeTypeConstructor, TContext context)
    {
      if (codeTypeConstructor == null)
        return;

      VisitCodeObject(codeTypeConstructor, context);
    }

    /// <summary>
    /// The field's Type is walked before its InitExpression; a field without an initializer has a
    /// null InitExpression, which returns at once.
    /// </summary>
    public virtual void VisitCodeMemberField(CodeMemberField codeMemberField, TContext context)
    {
      if (codeMemberField == null)
        return;

      VisitCodeObject(codeMemberField, context);

      VisitCodeTypeReference(codeMemberField.Type, context);
      VisitCodeExpression(codeMemberField.InitExpression, context);
    }

    /// <summary>
    /// A variable reference holds only a name, so the hook call is the whole visit.
    /// </summary>
    public virtual void VisitCodeVariableReferenceExpression(CodeVariableReferenceExpression codeVariableReferenceExpression,
      TContext context)
    {
      if (codeVariableReferenceExpression == null)
        return;

      VisitCodeObject(codeVariableReferenceExpression, context);
    }

    public virtual void VisitCodeTypeReferenceExpression(CodeTypeReferenceExpression codeTypeReferenceExpression,
      TContext context)
    {
      if (codeTypeReferenceExpression == null)
        return;

      VisitCodeObject(codeTypeReferenceExpression, context);

      // The wrapped CodeTypeReference is walked so that generic arguments and array element types
      // inside it are reached too.
      VisitCodeTypeReference(codeTypeReferenceExpression.Type, context);
    }

    public virtual void VisitCodeTypeOfExpression(CodeTypeOfExpression codeTypeOfExpression, TContext context)
    {
      if (codeTypeOfExpression == null)
        return;

      VisitCodeObject(codeTypeOfExpression, context);

      VisitCodeTypeReference(codeTypeOfExpression.Type, context);
    }

    public virtual void VisitCodeThisReferenceExpression(CodeThisReferenceExpression codeThisReferenceExpression,
      TContext context)
    {
      if (codeThisReferenceExpression == null)
        return;

      VisitCodeObject(codeThisReferenceExpression, context);
    }

    /// <summary>
    /// Literal snippet text has no child nodes to visit.
    /// </summary>
    public virtual void VisitCodeSnippetExpression(CodeSnippetExpression codeSnippetExpression, TContext context)
    {
      if (codeSnippetExpression == null)
        return;

      VisitCodeObject(codeSnippetExpression, context);
    }

    public virtual void VisitCodePropertySetValueReferenceExpression(
      CodePropertySetValueReferenceExpression codePropertySetValueReferenceExpression, TContext context)
    {
      if (codePropertySetValueReferenceExpression == null)
        return;

      VisitCodeObject(codePropertySetValueReferenceExpression, context);
    }

    public virtual void VisitCodePropertyReferenceExpression(
      CodePropertyReferenceExpression codePropertyReferenceExpression, TContext context)
    {
      if (codePropertyReferenceExpression == null)
        return;

      VisitCodeObject(codePropertyReferenceExpression, context);

      // TargetObject is the expression the property is read from, for example the this-reference
      // in this.Text; it may be null, which the expression null guard handles.
      VisitCodeExpression(codePropertyReferenceExpression.TargetObject, context);
    }

    public virtual void VisitCodePrimitiveExpression(CodePrimitiveExpression codePrimitiveExpression, TContext context)
    {
      if (codePrimitiveExpression == null)
        return;

      VisitCodeObject(codePrimitiveExpression, context);
    }

    /// <summary>
    /// Reached both through the expression dispatcher and by direct calls from members and
    /// delegates. The parameter's type is walked before its custom attributes.
    /// </summary>
    public virtual void VisitCodeParameterDeclarationExpression(
      CodeParameterDeclarationExpression codeParameterDeclarationExpression, TContext context)
    {
      if (codeParameterDeclarationExpression == null)
        return;

      VisitCodeObject(codeParameterDeclarationExpression, context);

      VisitCodeTypeReference(codeParameterDeclarationExpression.Type, context);

      foreach (CodeAttributeDeclaration attribute in codeParameterDeclarationExpression.CustomAttributes)
      {
        VisitCodeAttributeDeclaration(attribute, context);
      }
    }

    public virtual void VisitCodeObjectCreateExpression(CodeObjectCreateExpression codeObjectCreateExpression,
      TContext context)
    {
      if (codeObjectCreateExpression == null)
        return;

      VisitCodeObject(codeObjectCreateExpression, context);

      // Constructor arguments are visited before the created type, so handlers for argument
      // expressions run before the type-reference handler for CreateType.
      foreach (CodeExpression parameter in codeObjectCreateExpression.Parameters)
      {
        VisitCodeExpression(parameter, context);
      }

      VisitCodeTypeReference(codeObjectCreateExpression.CreateType, context);
    }

    public virtual void VisitCodeMethodReferenceExpression(CodeMethodReferenceExpression codeMethodReferenceExpression,
      TContext context)
    {
      if (codeMethodReferenceExpression == null)
        return;

      // This handler is called directly from VisitCodeMethodInvokeExpression as well as through
      // the dispatcher, so how often the hook sees a method reference depends on the path that
      // reached it.
      VisitCodeObject(codeMethodReferenceExpression, context);

      VisitCodeExpression(codeMethodReferenceExpression.TargetObject, context);

      foreach (CodeTypeReference typeArgument in codeMethodReferenceExpression.TypeArguments)
      {
        VisitCodeTypeReference(typeArgument, context);
      }
    }

    public virtual void VisitCodeMethodInvokeExpression(CodeMethodInvokeExpression codeMethodInvokeExpression,
      TContext context)
    {
      if (codeMethodInvokeExpression == null)
        return;

      VisitCodeObject(codeMethodInvokeExpression, context);

      // The method reference, including its target object, is walked before the call arguments by
      // calling its handler directly, without the dispatcher.
      VisitCodeMethodReferenceExpression(codeMethodInvokeExpression.Method, context);

      foreach (CodeExpression parameter in codeMethodInvokeExpression.Parameters)
      {
        VisitCodeExpression(parameter, context);
      }
    }

    public virtual void VisitCodeIndexerExpression(CodeIndexerExpression codeIndexerExpression, TContext context)
    {
      if (codeIndexerExpression == null)
        return;

      VisitCodeObject(codeIndexerExpression, context);

      // Index expressions are walked before the indexed target object.
      foreach (CodeExpression index in codeIndexerExpression.Indices)
      {
        VisitCodeExpression(index, context);
      }

      VisitCodeExpression(codeIndexerExpression.TargetObject, context);
    }

    public virtual void VisitCodeFieldReferenceExpression(CodeFieldReferenceExpression codeFieldReferenceExpression,
      TContext context)
    {
      if (codeFieldReferenceExpression == null)
        return;

      VisitCodeObject(codeFieldReferenceExpression, context);

      // For a field reference such as this.button1, this visits the this-reference target; a
      // static or bare field reference may have a null target, which returns at once.
      VisitCodeExpression(codeFieldReferenceExpression.TargetObject, context);
    }

    public virtual void VisitCodeEventReferenceExpression(CodeEventReferenceExpression codeEventReferenceExpression,
      TContext context)
    {
      if (codeEventReferenceExpression == null)
        return;

      VisitCodeObject(codeEventReferenceExpression, context);

      // The target object is the expression owning the event; the same handler is also reached
      // directly from attach and remove statements.
      VisitCodeExpression(codeEventReferenceExpression.TargetObject, context);
    }

    public virtual void VisitCodeDirectionExpression(CodeDirectionExpression codeDirectionExpression, TContext context)
    {
      if (codeDirectionExpression == null)
        return;

      VisitCodeObject(codeDirectionExpression, context);

      // Descends into the expression wrapped by a ref or out direction marker.
      VisitCodeExpression(codeDirectionExpression.Expression, context);
    }

    public virtual void VisitCodeDelegateInvokeExpression(CodeDelegateInvokeExpression codeDelegateInvokeExpression,
      TContext context)
    {
      if (codeDelegateInvokeExpression == null)
        return;

      VisitCodeObject(codeDelegateInvokeExpression, context);

      // Arguments are walked before the delegate target, the reverse of their order in source.
      foreach (CodeExpression parameter in codeDelegateInvokeExpression.Parameters)
      {
        VisitCodeExpression(parameter, context);
      }

      VisitCodeExpression(codeDelegateInvokeExpression.TargetObject, context);
    }

    public virtual void VisitCodeDelegateCreateExpression(CodeDelegateCreateExpression codeDelegateCreateExpression,
      TContext context)
    {
      if (codeDelegateCreateExpression == null)
        return;

      VisitCodeObject(codeDelegateCreateExpression, context);

      // The delegate type is walked before the object whose method the delegate binds to.
      VisitCodeTypeReference(codeDelegateCreateExpression.DelegateType, context);
      VisitCodeExpression(codeDelegateCreateExpression.TargetObject, context);
    }

    public virtual void VisitCodeDefaultValueExpression(CodeDefaultValueExpression codeDefaultValueExpression,
      TContext context)
    {
      if (codeDefaultValueExpression == null)
        return;

      VisitCodeObject(codeDefaultValueExpression, context);

      VisitCodeTypeReference(codeDefaultValueExpression.Type, context);
    }

    public virtual void VisitCodeCastExpression(CodeCastExpression codeCastExpression, TContext context)
    {
      if (codeCastExpression == null)
        return;

      VisitCodeObject(codeCastExpression, context);

      // The cast operand is walked before the target type reference.
      VisitCodeExpression(codeCastExpression.Expression, context);
      VisitCodeTypeReference(codeCastExpression.TargetType, context);
    }

    public virtual void VisitCodeBinaryOperatorExpression(CodeBinaryOperatorExpression codeBinaryOperatorExpression,
      TContext context)
    {
      if (codeBinaryOperatorExpression == null)
        return;

      VisitCodeObject(codeBinaryOperatorExpression, context);

      // Both operands go through the dispatcher, left before right, so nested binary expressions
      // are walked depth-first from the left.
      VisitCodeExpression(codeBinaryOperatorExpression.Left, context);
      VisitCodeExpression(codeBinaryOperatorExpression.Right, context);
    }

    public virtual void VisitCodeBaseReferenceExpression(CodeBaseReferenceExpression codeBaseReferenceExpression,
      TContext context)
    {
      if (codeBaseReferenceExpression == null)
        return;

      VisitCodeObject(codeBaseReferenceExpression, context);
    }

    public virtual void VisitCodeArrayIndexerExpression(CodeArrayIndexerExpression codeArrayIndexerExpression,
      TContext context)
    {
      if (codeArrayIndexerExpression == null)
        return;

      VisitCodeObject(codeArrayIndexerExpression, context);

      // As with the general indexer, indices come before the array target.
      foreach (CodeExpression index in codeArrayIndexerExpression.Indices)
      {
        VisitCodeExpression(index, context);
      }

      VisitCodeExpression(codeArrayIndexerExpression.TargetObject, context);
    }

    public virtual void VisitCodeArrayCreateExpression(CodeArrayCreateExpression codeArrayCreateExpression,
      TContext context)
    {
      if (codeArrayCreateExpression == null)
        return;

      VisitCodeObject(codeArrayCreateExpression, context);

      // Initializer elements come first, then the element type, then SizeExpression, which is null
      // when the size is a number or comes from the initializer count.
      foreach (CodeExpression initializer in codeArrayCreateExpression.Initializers)
      {
        VisitCodeExpression(initializer, context);
      }

      VisitCodeTypeReference(codeArrayCreateExpression.CreateType, context);

      VisitCodeExpression(codeArrayCreateExpression.SizeExpression, context);
    }

    public virtual void VisitCodeArgumentReferenceExpression(
      CodeArgumentReferenceExpression codeArgumentReferenceExpression, TContext context)
    {
      if (codeArgumentReferenceExpression == null)
        return;

      VisitCodeObject(codeArgumentReferenceExpression, context);
    }

    /// <summary>
    /// Walks only the base and chained constructor argument lists. Because the member switch sends
    /// a constructor only here and not to VisitCodeMemberMethod, its parameters and body statements
    /// do not reach any handler from this class.
    /// </summary>
    public virtual void VisitCodeConstructor(CodeConstructor codeConstructor, TContext context)
    {
      if (codeConstructor == null)
        return;

      VisitCodeObject(codeConstructor, context);

      foreach (CodeExpression expression in codeConstructor.BaseConstructorArgs)
      {
        VisitCodeExpression(expression, context);
      }

      foreach (CodeExpression expression in codeConstructor.ChainedConstructorArgs)
      {
        VisitCodeExpression(expression, context);
      }
    }

    /// <summary>
    /// An entry-point method gets only the hook call; its body is not walked, because the member
    /// switch routes it here before the CodeMemberMethod case.
    /// </summary>
    public virtual void VisitCodeEntryPointMethod(CodeEntryPointMethod codeEntryPointMethod, TContext context)
    {
      if (codeEntryPointMethod == null)
        return;

      VisitCodeObject(codeEntryPointMethod, context);
    }

    public virtual void VisitCodeMemberEvent(CodeMemberEvent codeMemberEvent, TContext context)
    {
      if (codeMemberEvent == null)
        return;

      VisitCodeObject(codeMemberEvent, context);

      // The event's delegate type is visited first, then any implemented interface types, then the
      // explicit interface type, which is null for an ordinary event and is absorbed by the
      // type-reference null guard.
      VisitCodeTypeReference(codeMemberEvent.Type, context);

      foreach (CodeTypeReference implementationType in codeMemberEvent.ImplementationTypes)
      {
        VisitCodeTypeReference(implementationType, context);
      }

      VisitCodeTypeReference(codeMemberEvent.PrivateImplementationType, context);
    }
  }
}
