/*
 * Produces shared-memory names that stay distinct and within a length limit, and recycles the
 * numbers of released names. Each FrameName carries its number and a reference to its generator,
 * so Release can hand the number back to the generator's queue.
 */
using System;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer
{
  public readonly struct FrameName
  {
    public readonly int Number;
    public readonly string Name;
    private readonly UniqueFrameNameGenerator _generator;

    internal FrameName(int number, string name, UniqueFrameNameGenerator generator)
    {
      Number = number;
      Name = name;
      _generator = generator;
    }
    
    public void Release()
    {
      _generator.Release(this);
    }
  }
  
  public sealed class UniqueFrameNameGenerator
  {
    private readonly int _maxNameLength;
    private readonly string _appName;
    private readonly System.Collections.Generic.Queue<int> _releasedFrameNumbers;
    private int _frameNumber;
    
    public UniqueFrameNameGenerator(int maxNameLength, string appName)
    {
      if (maxNameLength <= 0)
      {
        throw new ArgumentOutOfRangeException(nameof(maxNameLength), $"{nameof(maxNameLength)} parameter should be a positive number");
      }
      
      if (string.IsNullOrWhiteSpace(appName))
      {
        throw new ArgumentNullException(nameof(appName));
      }
      _maxNameLength = maxNameLength;
      _appName = appName;
      _releasedFrameNumbers = new System.Collections.Generic.Queue<int>();
    }
    
    /// <summary>
    /// The layout is slash, number, GUID, app name, window title, cut to the maximum length; with a
    /// limit of 31 and number 1, the slash and the 1 leave 29 characters, all taken from the GUID.
    /// </summary>
    private string GenerateName(int number, string windowTitle)
    {
      var name = $"/{number}{Guid.NewGuid()}{_appName}{windowTitle}";
      return name.Substring(0, Math.Min(_maxNameLength, name.Length));
    }

    /// <summary>
    /// Released numbers are reused first-in first-out, and the counter is incremented only when
    /// none are waiting, so the first number issued is 1.
    /// </summary>
    public FrameName Generate(string windowTitle)
    {
      int number;
      if (_releasedFrameNumbers.Count == 0)
      {
        _frameNumber++;
        number = _frameNumber;
      }
      else
      {
        number = _releasedFrameNumbers.Dequeue();
      }

      var name = GenerateName(number, windowTitle);
      return new FrameName(number, name, this);
    }

    internal void Release(FrameName frameName)
    {
      _releasedFrameNumbers.Enqueue(frameName.Number);
    }
  }
}
