using System;

// ReSharper disable InconsistentNaming

namespace JetBrains.Annotations
{
  // ReSharper disable once ClassNeverInstantiated.Global
  // ReSharper disable once UnusedType.Global
  // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
  // ReSharper disable once RedundantNameQualifier
  sealed class NotNullAttribute : Attribute
  {
  }
}
