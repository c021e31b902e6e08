/*
 * Wraps an extended type descriptor and hides the Name property contributed by the designer's name
 * extender. It does this by replacing that descriptor with a copy carrying the Hidden attributes.
 * All other descriptors, including a Name from any other provider, pass through in their original
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Utils;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Attributes
{
  internal class HideDesignerNameTypeDescriptor : CustomTypeDescriptor
  {
    /// <summary>
    /// The extender is recognised only by its provider's full type name, with '+' separating the
    /// nested class.
    /// </summary>
    private const string OldNameExtender = "System.Windows.Forms.Design.DesignerExtenders+NameExtenderProvider";

    public HideDesignerNameTypeDescriptor(ICustomTypeDescriptor parent)
      : base(parent)
    {
    }

    private static PropertyDescriptorCollection GetPropertiesImpl(PropertyDescriptorCollection descriptorCollection)
    {
      var descriptors = new List<PropertyDescriptor>(descriptorCollection.Count);
      foreach (PropertyDescriptor descriptor in descriptorCollection)
      {
        // All three checks must hold: the name is Name, an extender attribute is present, and the
        // provider type name matches. A null provider makes the last comparison false.
        if (descriptor.Name == nameof(Control.Name) &&
            descriptor.Attributes.TryGetAttribute(out ExtenderProvidedPropertyAttribute provided) &&
            provided.Provider?.GetType().FullName == OldNameExtender)
        {
          var newDescriptor = TypeDescriptor.CreateProperty(descriptor.ComponentType, descriptor, DesignerAttributesStorage.Hidden);
          descriptors.Add(newDescriptor);
        }
        else
        {
          descriptors.Add(descriptor);
        }
      }

      return new PropertyDescriptorCollection(descriptors.ToArray());
    }

    public override PropertyDescriptorCollection GetProperties()
    {
      return GetPropertiesImpl(base.GetProperties());
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[]? attributes)
    {
      return GetPropertiesImpl(base.GetProperties(attributes));
    }
  }
}
