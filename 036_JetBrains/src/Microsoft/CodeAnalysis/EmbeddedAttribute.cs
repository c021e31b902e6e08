/*
 * Declares an empty sealed attribute that is itself marked Embedded.
 */
using System;

namespace Microsoft.CodeAnalysis
{
  [Embedded]
  internal sealed class EmbeddedAttribute : Attribute
  {
  }
}
