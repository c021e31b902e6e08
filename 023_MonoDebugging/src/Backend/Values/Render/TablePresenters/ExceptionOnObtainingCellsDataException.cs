/*
 * Wraps an exception raised while obtaining cell data, keeping it as the inner exception under a
 * fixed localized message.
 */
using System;
using Mono.Debugging.Resources;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

public class ExceptionOnObtainingCellsDataException
  : Exception
{
  public ExceptionOnObtainingCellsDataException(Exception ex)
    : base(Strings.ExceptionOnObtainingCellsDataException_ExceptionOnObtainingCellsDataException, ex)
  {
  }
}
