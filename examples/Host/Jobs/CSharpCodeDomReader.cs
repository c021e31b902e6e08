// Plays the IDE's part of reading a form's code: turns the class, its fields and InitializeComponent into the CodeDom
// unit the designer loads, for the statement forms the designer writes.
using System;
using System.CodeDom;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Host.Jobs
{
  /// <summary>
  /// Parses C# source with Roslyn and rebuilds its first class as a CodeDom compile unit: one
  /// partial class inside its namespace, holding the class's fields and an InitializeComponent
  /// method. The class's first base type is kept, or System.Windows.Forms.Form when it lists none.
  /// Each expression statement of InitializeComponent goes through Statement, which hands its parts
  /// to the recursive Expression. Both closures share the field list, and that list decides whether
  /// a dotted name is a field of this, a static member of a type, or a property. Any expression
  /// outside the handled forms throws NotSupportedException.
  /// </summary>
  public static class CSharpCodeDomReader
  {
    public static CodeCompileUnit Read(string code)
    {
      var root = CSharpSyntaxTree.ParseText(code).GetCompilationUnitRoot();
      // First throws InvalidOperationException when the text declares no class; with several
      // classes, only the first in document order is read.
      var type = root.DescendantNodes().OfType<ClassDeclarationSyntax>().First();
      // A class outside any namespace gets a namespace with an empty name; block and file-scoped
      // namespaces both match BaseNamespaceDeclarationSyntax.
      var codeNamespace = new CodeNamespace(type.Ancestors().OfType<BaseNamespaceDeclarationSyntax>().FirstOrDefault()?.Name.ToString() ?? "");
      var codeType = new CodeTypeDeclaration(type.Identifier.Text) { IsPartial = true };
      // Only the first listed base type is kept, so any interfaces after it are not carried over.
      codeType.BaseTypes.Add(type.BaseList?.Types.First().ToString() ?? "System.Windows.Forms.Form");
      // A declaration such as "Button a, b;" yields two entries with the same type text;
      // Expression and IsTypeName below read this list.
      var fields = type.Members.OfType<FieldDeclarationSyntax>().SelectMany(f => f.Declaration.Variables.Select(v => (Type: f.Declaration.Type.ToString(), v.Identifier.Text))).ToList();
      foreach (var field in fields)
        codeType.Members.Add(new CodeMemberField(field.Type, field.Text));
      var method = new CodeMemberMethod { Name = "InitializeComponent" };
      // First throws when there is no method named InitializeComponent; the method must have a
      // block body for Statements to be read.
      var body = type.Members.OfType<MethodDeclarationSyntax>().First(m => m.Identifier.Text == "InitializeComponent").Body!;
      // Only expression statements are taken; local declarations, ifs and other statement kinds
      // are passed over without error.
      foreach (var statement in body.Statements.OfType<ExpressionStatementSyntax>())
        method.Statements.Add(Statement(statement.Expression));
      codeType.Members.Add(method);
      codeNamespace.Types.Add(codeType);
      var unit = new CodeCompileUnit();
      unit.Namespaces.Add(codeNamespace);
      return unit;

      // For "this.button1.Click += handler", the left side is split into target this.button1 and
      // event name Click; a += whose left side is not a member access throws InvalidCastException.
      CodeStatement Statement(ExpressionSyntax e) => e switch
      {
        AssignmentExpressionSyntax { RawKind: (int)SyntaxKind.AddAssignmentExpression } a =>
          new CodeAttachEventStatement(new CodeEventReferenceExpression(Expression(((MemberAccessExpressionSyntax)a.Left).Expression), ((MemberAccessExpressionSyntax)a.Left).Name.Identifier.Text), Expression(a.Right)),
        AssignmentExpressionSyntax a => new CodeAssignStatement(Expression(a.Left), Expression(a.Right)),
        _ => new CodeExpressionStatement(Expression(e)),
      };

      CodeExpression Expression(ExpressionSyntax e) => e switch
      {
        ThisExpressionSyntax => new CodeThisReferenceExpression(),
        ParenthesizedExpressionSyntax p => Expression(p.Expression),
        LiteralExpressionSyntax l => new CodePrimitiveExpression(l.Token.Value),
        PrefixUnaryExpressionSyntax { RawKind: (int)SyntaxKind.UnaryMinusExpression, Operand: LiteralExpressionSyntax l } =>
          new CodePrimitiveExpression(l.Token.Value is int i ? -i : l.Token.Value is double d ? (object)-d : -(float)l.Token.Value!),
        ObjectCreationExpressionSyntax o => new CodeObjectCreateExpression(o.Type.ToString(), o.ArgumentList?.Arguments.Select(a => Expression(a.Expression)).ToArray() ?? Array.Empty<CodeExpression>()),
        CastExpressionSyntax c => new CodeCastExpression(c.Type.ToString(), Expression(c.Expression)),
        TypeOfExpressionSyntax t => new CodeTypeOfExpression(t.Type.ToString()),
        BinaryExpressionSyntax { RawKind: (int)SyntaxKind.BitwiseOrExpression } b => new CodeBinaryOperatorExpression(Expression(b.Left), CodeBinaryOperatorType.BitwiseOr, Expression(b.Right)),
        InvocationExpressionSyntax { Expression: MemberAccessExpressionSyntax m } i =>
          new CodeMethodInvokeExpression(Expression(m.Expression), m.Name.Identifier.Text, i.ArgumentList.Arguments.Select(a => Expression(a.Expression)).ToArray()),
        // this.field, then properties; a dotted name that does not start at this or a field names a type.
        MemberAccessExpressionSyntax { Expression: ThisExpressionSyntax } m when fields.Any(f => f.Text == m.Name.Identifier.Text) =>
          new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), m.Name.Identifier.Text),
        MemberAccessExpressionSyntax m when IsTypeName(m.Expression) => new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(m.Expression.ToString()), m.Name.Identifier.Text),
        MemberAccessExpressionSyntax m => new CodePropertyReferenceExpression(Expression(m.Expression), m.Name.Identifier.Text),
        _ => throw new NotSupportedException($"Not a designer expression: {e}"),
      };

      // For System.Drawing.Color.Red, the target System.Drawing.Color holds only identifiers and
      // dots, and its first identifier is not a field, so Red becomes a field of that type. For
      // button1.Text with a field button1, the first identifier matches a field, so the result is
      // false and Text becomes a property. Anything containing this is never a type name.
      bool IsTypeName(ExpressionSyntax e) => e is not ThisExpressionSyntax && e.DescendantNodesAndSelf().OfType<IdentifierNameSyntax>().FirstOrDefault() is { } first &&
        e.DescendantNodesAndSelf().All(n => n is IdentifierNameSyntax or MemberAccessExpressionSyntax or QualifiedNameSyntax) && fields.All(f => f.Text != first.Identifier.Text);
    }
  }
}
