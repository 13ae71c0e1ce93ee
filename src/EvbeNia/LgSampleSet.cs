/*
 * Keeps a fixed number of Vector2 samples in a ring buffer and reports their average, per-axis
 * minimum and maximum, and average step. AddToDataSets overwrites the oldest slot and wraps the
 * write index, and every statistic reads all slots, including slots that were never written.
 */
using UnityEngine;


namespace EvbeNia
{
  public class LgSampleSet:LgBaseClass
  {
    private Vector2[] samples;
    private int index;

    public LgSampleSet(int maxSamples)
    {
      samples = new Vector2[maxSamples];
      index = 0;
    }

    /// <summary>
    /// Writes thisData into every slot; after Length writes the index is back where it started.
    /// </summary>
    public void InitDataSets(Vector2 thisData)
    {
      for (int i = 0; i < samples.Length; ++i)
      {
        AddToDataSets(thisData);
      }
    }

    public void AddToDataSets(Vector2 thisData)
    {
      samples[index] = thisData;
      ++index;
      if (index >= samples.Length)
      {
        index = 0;
      }
    }

    public int GetSampleSize()
    {
      return samples.Length;
    }

    /// <summary>
    /// Zeros the values but keeps the write index, so the next sample goes where it would have gone
    /// anyway.
    /// </summary>
    public void ResetDataSets()
    {
      for (int i = 0; i < samples.Length; ++i)
      {
        samples[i] = Vector2.zero;
      }
    }

    /// <summary>
    /// Slots not yet written count as zero: a single sample (4,2) in a set of 4 gives (1,0.5).
    /// </summary>
    public Vector2 GetV2Average()
    {
      Vector2 avg = Vector2.zero;
      for (int i = 0; i < samples.Length; ++i)
      {
        avg += samples[i];
      }
      avg /= samples.Length;
      return avg;
    }

    /// <summary>
    /// x and y are compared separately, so the result need not be one stored sample: (1,5) and
    /// (3,2) give (1,2).
    /// </summary>
    public Vector2 GetMinSample()
    {
      DebugAssert(samples != null && samples.Length > 0, "Not enough data in samples array");
      Vector2 v2Min = samples[0];
      for (int i = 1; i < samples.Length; ++i)
      {
        if (samples[i].x < v2Min.x)
        {
          v2Min.x = samples[i].x;
        }
        if (samples[i].y < v2Min.y)
        {
          v2Min.y = samples[i].y;
        }
      }
      return v2Min;
    }

    public Vector2 GetMaxSample()
    {
      DebugAssert(samples != null && samples.Length > 0, "Not enough data in samples array");
      Vector2 v2Max = samples[0];
      for (int i = 1; i < samples.Length; ++i)
      {
        if (samples[i].x > v2Max.x)
        {
          v2Max.x = samples[i].x;
        }
        if (samples[i].y > v2Max.y)
        {
          v2Max.y = samples[i].y;
        }
      }
      return v2Max;
    }

    /// <summary>
    /// Pairs are taken in array order, not time order, so the pair that crosses the write position
    /// is included. The sum of the neighbor differences equals last minus first, divided by
    /// Length. For example, with samples 0,1,2,3 on x, the result is 3/4 = 0.75.
    /// </summary>
    public Vector2 GetAverageSampleDelta()
    {
      Vector2 v2Diff = Vector2.zero;
      for (int i = 1; i < samples.Length; ++i)
      {
        v2Diff += (samples[i] - samples[i-1]);
      }
      v2Diff.x = v2Diff.x / samples.Length;
      v2Diff.y = v2Diff.y / samples.Length;
      return v2Diff;
    }
  }
}
