/*
 * Scripted input source that replays fixed per-call sequences of button and axis values. Each
 * query removes the front value while more than one remains, then keeps returning the last value;
 * a sequence of true, false gives true on the first call and false on every later call. The
 * release queries share the hit queues, so mixing hit and release calls consumes the same values.
 */
using System.Collections.Generic;

namespace input.integrationTest
{
  public class InputSourceTest : IInputSource
  {
    private Queue<bool> isAButtonHits;
    private Queue<bool> isBButtonHits;
    private Queue<bool> isPauseButtonHits;
    private Queue<float> horizInputs;
    private Queue<float> vertInputs;

    public InputSourceTest(bool[] isAButtonHits,
      bool[] isBButtonHits, bool[] isPauseButtonHits,
      float[] horizInputs, float[] vertInputs)
    {
      // An empty array is replaced by a single default value so that Peek always has an element to
      // return.
      this.isAButtonHits = new Queue<bool>(isAButtonHits.Length > 0 ? isAButtonHits : new bool[]{false});
      this.isBButtonHits = new Queue<bool>(isBButtonHits.Length > 0 ? isBButtonHits : new bool[]{false});
      this.isPauseButtonHits = new Queue<bool>(isPauseButtonHits.Length > 0 ? isPauseButtonHits : new bool[]{false});
      this.horizInputs = new Queue<float>(horizInputs.Length > 0 ? horizInputs : new float[]{0f});
      this.vertInputs = new Queue<float>(vertInputs.Length > 0 ? vertInputs : new float[]{0f});
    }
    
    public void Dispose()
    {
    }

    public void Undispose()
    {
    }
    
    public float GetHorizontalInput()
    {
      float inputToReturn = horizInputs.Count > 1 ? horizInputs.Dequeue() : horizInputs.Peek();
      // Axis values are clamped to the range -1 to 1, so a scripted 2.5 comes back as 1.
      return System.Math.Max(-1f, System.Math.Min(1f, inputToReturn));
    }

    public float GetVerticalInput()
    {
      float inputToReturn = vertInputs.Count > 1 ? vertInputs.Dequeue() : vertInputs.Peek();
      return System.Math.Max(-1f, System.Math.Min(1f, inputToReturn));
    }
    
    public bool IsAButtonHit()
    {
      return isAButtonHits.Count > 1 ? isAButtonHits.Dequeue() : isAButtonHits.Peek();
    }
    
    public bool IsAButtonReleased()
    {
      return IsAButtonHit();
    }

    public bool IsBButtonHit()
    {
      return isBButtonHits.Count > 1 ? isBButtonHits.Dequeue() : isBButtonHits.Peek();
    }
    
    public bool IsBButtonReleased()
    {
      return IsBButtonHit();
    }

    public bool IsPauseButtonHit()
    {
      return isPauseButtonHits.Count > 1 ? isPauseButtonHits.Dequeue() : isPauseButtonHits.Peek();
    }
    
    public bool IsPauseButtonReleased()
    {
      return IsPauseButtonHit();
    }
  }
}
