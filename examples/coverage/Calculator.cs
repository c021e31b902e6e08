/*
 * Integer addition and division; a zero divisor throws DivideByZeroException instead of dividing.
 */
namespace Demo
{
  public class Calculator
  {
    public int Add(int a, int b)
    {
      return a + b;
    }

    public int Divide(int a, int b)
    {
      if (b == 0)
        throw new System.DivideByZeroException();
      return a / b;
    }
  }
}
