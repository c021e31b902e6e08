// The program the debug-mono job debugs: built with Debian's mcs and run under mono with the debugger agent.
using System;

class Sample
{
  class Point
  {
    public int X = 3;
    public string Name = "p";
  }

  static int Square(int n)
  {
    return n * n;
  }

  static void Main(string[] args)
  {
    int count = 7;
    string text = "hello";
    int[] items = { 1, 2, 3 };
    var point = new Point();
    int result = Square(count);
    Console.WriteLine(text + " " + result + " " + items.Length + " " + point.X + point.Name);
    if (args.Length > 0)
      throw new InvalidOperationException("sample failure");
  }
}
