/*
 * Wraps a default component serializer so that assignments of project-wide resources are kept
 * through a load and save. During deserialization, an assignment whose right side is a property
 * reference tagged with project-resource user data is handled here: the property gets the
 * resource's value, and the resource is recorded in the component's dictionary service. Other
 * statements and all serialization go to the wrapped serializer. The member serializer later reads
 * the recorded resource back and writes the reference again.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Serialization;

public class JetProjectResourceComponentCodeDomSerializer : CodeDomSerializer
{
  private readonly CodeDomSerializer myDefaultSerializer;
  private readonly DesignerExceptionService myExceptionService;
  /// <summary>
  /// User-data keys that mark a property reference as a project resource and carry the strong type
  /// name of its resource class.
  /// </summary>
  private const string ProjectResourceId = "ProjectGlobalResource";

  private const string ProjectResourceStrongTypeName = "ResourceClassStrongName";
  /// <summary>
  /// The property name is appended to this prefix, giving keys such as
  /// JetProjectResource-BackgroundImage.
  /// </summary>
  public const string ProjectResourceDictionaryBaseId = "JetProjectResource-";

  public JetProjectResourceComponentCodeDomSerializer(IServiceContainer container, CodeDomSerializer defaultSerializer)
  {
    myExceptionService = container.GetService<DesignerExceptionService>();
    myDefaultSerializer = defaultSerializer;
  }

  public override object? Deserialize(IDesignerSerializationManager manager, object codeObject)
  {
    try
    {
      if (codeObject is CodeStatementCollection statementCollection)
      {
        object? deserializedComponent = default;

        foreach (CodeStatement item in statementCollection)
        {
          // Resource assignments are consumed and skipped. The first remaining statement goes
          // alone to the wrapped serializer and yields the component; later statements go through
          // the base DeserializeStatement. If every statement is a resource assignment, the result
          // is null.
          if (TryDeserializeProjectResourceStatement(manager, item))
            continue;

          if (deserializedComponent == null)
          {
            deserializedComponent = myDefaultSerializer.Deserialize(manager, new CodeStatementCollection { item });
          }
          else
          {
            DeserializeStatement(manager, item);
          }
        }

        return deserializedComponent;
      }

      return myDefaultSerializer.Deserialize(manager, codeObject);
    }
    catch (Exception exception)
    {
      // Errors go to the designer exception service, and null is returned instead of rethrowing.
      myExceptionService.ProcessException(exception);
    }

    return null;
  }

  private bool TryDeserializeProjectResourceStatement(IDesignerSerializationManager manager, CodeStatement statement)
  {
    return statement is CodeAssignStatement assignStatement && TryDeserializeProjectResourceAssigmentStatement(manager, assignStatement);
  }

  private bool TryDeserializeProjectResourceAssigmentStatement(IDesignerSerializationManager manager, CodeAssignStatement assignStatement)
  {
    if (assignStatement.Left is not CodePropertyReferenceExpression propertyReferenceExpression)
      return false;

    if (assignStatement.Right is not CodePropertyReferenceExpression rightPropertyReferenceExpression)
      return false;

    // Both sides must be property references, the target must deserialize to an object with a
    // case-sensitive property match, and the right side must resolve to a resource; any miss
    // returns false, and the statement takes the normal path.
    if (myDefaultSerializer.Deserialize(manager, propertyReferenceExpression.TargetObject) is not { } deserializedLeftObject)
      return false;

    if (TypeDescriptor.GetProperties(deserializedLeftObject).Find(propertyReferenceExpression.PropertyName, ignoreCase: false) is not { } deserializedPropertyDescriptor)
      return false;

    if (TryGetPropertyReferenceResource(manager, rightPropertyReferenceExpression) is not { } resource)
      return false;

    // The property receives the resource's value, while the ProjectResource itself is remembered
    // so serialization can emit the reference rather than the value.
    deserializedPropertyDescriptor.SetValue(deserializedLeftObject, resource.Resource);
    if (deserializedLeftObject is IComponent component)
      SaveComponentResource(component, propertyReferenceExpression.PropertyName, resource);

    return true;
  }

  [CanBeNull]
  private static ProjectResource? TryGetPropertyReferenceResource([NotNull] IServiceProvider manager, [NotNull] CodePropertyReferenceExpression propertyReferenceExpression)
  {
    // Untagged references are ordinary property reads. For tagged ones, the strong type name
    // selects the resource file, and the property name is the entry's key in it.
    if (!propertyReferenceExpression.UserData.Contains(ProjectResourceId))
      return null;

    string stringTypeName = (string)propertyReferenceExpression.UserData[ProjectResourceStrongTypeName];
    ProjectResourceFile projectResourceFile = manager.GetService<JetProjectResourceService>().NotNull("resourceService != null").GetProjectResourceFile(stringTypeName);
    if (projectResourceFile == null)
      return null;

    string propertyName = propertyReferenceExpression.PropertyName;
    return projectResourceFile[propertyName];
  }

  private static void SaveComponentResource([NotNull] IComponent component, string propertyName, ProjectResource resource)
  {
    // Unsited components have no dictionary service, so nothing is recorded; each key holds one
    // resource per property name for a component.
    if (component.Site == null)
      return;

    IDictionaryService dictionaryService = component.Site.GetService<IDictionaryService>().NotNull("dictionaryService != null");

    dictionaryService.SetValue(ProjectResourceDictionaryBaseId + propertyName, resource);
  }

  [return: NotNull]
  public override string GetTargetComponentName(CodeStatement statement, CodeExpression expression, Type targetType)
  {
    return myDefaultSerializer.GetTargetComponentName(statement, expression, targetType);
  }

  [return: NotNull]
  public override object? Serialize(IDesignerSerializationManager manager, object value)
  {
    return myDefaultSerializer.Serialize(manager, value);
  }

  [return: NotNull]
  public override object? SerializeAbsolute(IDesignerSerializationManager manager, object value)
  {
    return myDefaultSerializer.SerializeAbsolute(manager, value);
  }

  [return: NotNull]
  public override CodeStatementCollection SerializeMember(IDesignerSerializationManager manager, object owningObject, MemberDescriptor member)
  {
    return myDefaultSerializer.SerializeMember(manager, owningObject, member);
  }

  [return: NotNull]
  public override CodeStatementCollection SerializeMemberAbsolute(IDesignerSerializationManager manager, object owningObject, MemberDescriptor member)
  {
    return myDefaultSerializer.SerializeMemberAbsolute(manager, owningObject, member);
  }
}
