namespace Mono.Debugging.Client.ObjectId
{
  /// <summary>
  /// A labelled object reference at a heap address; IsStrongReference tells whether it is held
  /// strongly.
  /// </summary>
  public struct ObjectIdInfo
  {
    public string Label { get; }
    public ulong Address { get; }
    public bool IsStrongReference { get; }

    public ObjectIdInfo(string label, ulong address, bool isStrongReference)
    {
      Label = label;
      Address = address;
      IsStrongReference = isStrongReference;
    }

    /// <summary>
    /// Returns a string representation of the value of this instance.
    /// </summary>
    /// <returns>
    /// A string representation of this instance.
    /// </returns>
    public override string ToString()
    {
      // Address is printed in decimal.
      return $"({nameof(Label)} = {Label}, {nameof(Address)} = {Address}, {nameof(IsStrongReference)} = {IsStrongReference})";
    }
  }
}
