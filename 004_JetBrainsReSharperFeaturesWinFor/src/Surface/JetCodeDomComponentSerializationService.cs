/*
 * Exposes CodeDomComponentSerializationService under its own type by holding one instance and
 * forwarding every ComponentSerializationService member to it. Arguments and results pass through
 * unchanged. Stores created here can therefore be filled, closed and read back through any of
 * these overrides, because all of them reach the same inner object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.IO;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface
{
  public class JetCodeDomComponentSerializationService : ComponentSerializationService
  {
    /// <summary>
    /// One inner serializer per instance, built once in the constructor and used by every override,
    /// so stores stay compatible across calls.
    /// </summary>
    private readonly CodeDomComponentSerializationService myInner;

    /// <summary>
    /// The service provider goes to the inner serializer, which uses it to find designer services
    /// while serializing.
    /// </summary>
    public JetCodeDomComponentSerializationService(IServiceProvider serviceProvider)
    {
      myInner = new CodeDomComponentSerializationService(serviceProvider);
    }

    public override SerializationStore CreateStore()
    {
      return myInner.CreateStore();
    }

    public override ICollection Deserialize(SerializationStore store)
    {
      return myInner.Deserialize(store);
    }

    public override ICollection Deserialize(SerializationStore store, IContainer container)
    {
      return myInner.Deserialize(store, container);
    }

    /// <summary>
    /// Forwards both flags unchanged, so recycling validation and default-value handling follow the
    /// inner serializer's rules.
    /// </summary>
    public override void DeserializeTo(SerializationStore store, IContainer container, bool validateRecycledTypes, bool applyDefaults)
    {
      myInner.DeserializeTo(store, container, validateRecycledTypes, applyDefaults);
    }

    public override SerializationStore LoadStore(Stream stream)
    {
      return myInner.LoadStore(stream);
    }

    public override void Serialize(SerializationStore store, object value)
    {
      myInner.Serialize(store, value);
    }

    /// <summary>
    /// The absolute variants are forwarded just like the plain ones, and the inner serializer alone
    /// decides how their output differs.
    /// </summary>
    public override void SerializeAbsolute(SerializationStore store, object value)
    {
      myInner.SerializeAbsolute(store, value);
    }

    public override void SerializeMember(SerializationStore store, object owningObject, MemberDescriptor member)
    {
      myInner.SerializeMember(store, owningObject, member);
    }

    public override void SerializeMemberAbsolute(SerializationStore store, object owningObject, MemberDescriptor member)
    {
      myInner.SerializeMemberAbsolute(store, owningObject, member);
    }
  }
}
