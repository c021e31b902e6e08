// Stands in for the platform's streaming quantile estimator: the P-square algorithm, five markers, no stored samples.
using System;

namespace JetBrains.Util.Maths
{
  public class P2QuantileEstimator
  {
    private readonly double myP;
    private readonly double[] myQ = new double[5];
    private readonly int[] myN = new int[5];
    private readonly double[] myDesired = new double[5];
    private readonly double[] myIncrement = new double[5];
    private int myCount;

    public P2QuantileEstimator(double probability)
    {
      myP = probability;
      myIncrement[0] = 0; myIncrement[1] = probability / 2; myIncrement[2] = probability;
      myIncrement[3] = (1 + probability) / 2; myIncrement[4] = 1;
    }

    public bool IsEmpty => myCount == 0;

    public void AddValue(double value)
    {
      if (myCount < 5)
      {
        myQ[myCount++] = value;
        if (myCount == 5)
        {
          Array.Sort(myQ);
          for (var i = 0; i < 5; i++)
          {
            myN[i] = i;
            myDesired[i] = 4 * myIncrement[i];
          }
        }
        return;
      }

      int k;
      if (value < myQ[0]) { myQ[0] = value; k = 0; }
      else if (value < myQ[1]) k = 0;
      else if (value < myQ[2]) k = 1;
      else if (value < myQ[3]) k = 2;
      else if (value <= myQ[4]) k = 3;
      else { myQ[4] = value; k = 3; }

      for (var i = k + 1; i < 5; i++) myN[i]++;
      for (var i = 0; i < 5; i++) myDesired[i] += myIncrement[i];
      myCount++;

      for (var i = 1; i <= 3; i++)
      {
        var d = myDesired[i] - myN[i];
        if (d >= 1 && myN[i + 1] - myN[i] > 1 || d <= -1 && myN[i - 1] - myN[i] < -1)
        {
          var sign = Math.Sign(d);
          var q = Parabolic(i, sign);
          myQ[i] = myQ[i - 1] < q && q < myQ[i + 1] ? q : myQ[i] + sign * (myQ[i + sign] - myQ[i]) / (myN[i + sign] - myN[i]);
          myN[i] += sign;
        }
      }
    }

    public double GetQuantile()
    {
      if (myCount == 0) throw new InvalidOperationException("No values");
      if (myCount >= 5) return myQ[2];
      // Fewer than five values: the exact quantile of those seen.
      var sorted = new double[myCount];
      Array.Copy(myQ, sorted, myCount);
      Array.Sort(sorted);
      return sorted[(int)Math.Round((myCount - 1) * myP)];
    }

    private double Parabolic(int i, int d) =>
      myQ[i] + (double)d / (myN[i + 1] - myN[i - 1]) *
      ((myN[i] - myN[i - 1] + d) * (myQ[i + 1] - myQ[i]) / (myN[i + 1] - myN[i]) +
       (myN[i + 1] - myN[i] - d) * (myQ[i] - myQ[i - 1]) / (myN[i] - myN[i - 1]));
  }
}
