// Stand-in for the host metadata reader's token: a table number in the high byte and a row number below it.
namespace JetBrains.Metadata.Access
{
  public readonly record struct MetadataToken(uint Value)
  {
    public static MetadataToken Nil => default;


    public uint Table => Value >> 24;
    public bool IsNil => (Value & 0x00FFFFFF) == 0;
    public bool IsTypeRef => Table == 0x01;
    public bool IsTypeDef => Table == 0x02;
    public bool IsTypeSpec => Table == 0x1B;

    public static implicit operator MetadataToken(uint value) => new MetadataToken(value);
    public static explicit operator MetadataToken(int value) => new MetadataToken((uint) value);
  }
}
