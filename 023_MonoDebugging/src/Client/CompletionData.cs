/*
 * Holds completion items and an expression length; the Items list reference is fixed, so only its
 * contents change.
 */
using System;
using System.Collections.Generic;

namespace Mono.Debugging.Client
{
  [Serializable]
  public class CompletionData
  {
    private int expressionLength;

    public int ExpressionLength
    {
      get { return expressionLength; }
      set { expressionLength = value; }
    }

    public List<CompletionItem> Items { get { return items; } }

    private List<CompletionItem> items = new List<CompletionItem>();
  }
}
