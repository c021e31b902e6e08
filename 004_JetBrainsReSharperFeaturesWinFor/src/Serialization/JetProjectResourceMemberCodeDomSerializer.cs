/*
 * Writes resource-bound properties as references to the project resource class and leaves every
 * other member to the wrapped serializer. A property takes this path only when it should be
 * serialized, its owning component turns into an expression, the component's site offers a
 * dictionary service, and that service holds a ProjectResource under the shared prefix plus the
 * property name.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Serialization;

public class JetProjectResourceMemberCodeDomSerializer : MemberCodeDomSerializer
{
  private readonly MemberCodeDomSerializer myDefaultSerializer;

  public JetProjectResourceMemberCodeDomSerializer(MemberCodeDomSerializer defaultSerializer) => myDefaultSerializer = defaultSerializer;

  public override void Serialize(IDesignerSerializationManager manager, object value, MemberDescriptor descriptor, CodeStatementCollection statements)
  {
    // When the resource path writes nothing, the wrapped serializer writes the member as usual.
    if (!SerializeProjectResource(manager, value, descriptor, statements))
    {
      myDefaultSerializer.Serialize(manager, value, descriptor, statements);
    }
  }

  private bool SerializeProjectResource(IDesignerSerializationManager manager, object value, MemberDescriptor descriptor, CodeStatementCollection statements)
  {
    if (descriptor is not PropertyDescriptor propertyDescriptor)
      return false;

    if (value is not IComponent component)
      return false;

    if (!propertyDescriptor.ShouldSerializeValue(component))
      return false;

    CodeExpression? componentExpression = SerializeToExpression(manager, value);
    if (componentExpression == null)
      return false;

    IDictionaryService? dictionaryService = component.Site?.TryGetService<IDictionaryService>();
    if (dictionaryService == null)
      return false;

    string dictionaryKey = JetProjectResourceComponentCodeDomSerializer.ProjectResourceDictionaryBaseId + propertyDescriptor.Name;
    if (dictionaryService.GetValue(dictionaryKey) is not ProjectResource resource)
      return false;

    // Produces an assignment such as <component>.BackgroundImage = global::Ns.Resources.logo, with
    // the resource's strong type name as a global type reference and its ID as the property.
    CodePropertyReferenceExpression propertyReference = new(new CodeTypeReferenceExpression(new CodeTypeReference(resource.StrongTypeName, CodeTypeReferenceOptions.GlobalReference)), resource.ID);

    CodeAssignStatement statement = new(new CodePropertyReferenceExpression(componentExpression, propertyDescriptor.Name), propertyReference);

    statements.Add(statement);

    return true;
  }

  /// <summary>
  /// Whether to serialize is decided by the wrapped serializer alone.
  /// </summary>
  public override bool ShouldSerialize(IDesignerSerializationManager manager, object value, MemberDescriptor descriptor)
  {
    return myDefaultSerializer.ShouldSerialize(manager, value, descriptor);
  }
}
