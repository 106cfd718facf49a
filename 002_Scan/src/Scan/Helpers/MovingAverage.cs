/*
 * Averages the last length values in a ring buffer; the slots hold 0 until they are filled, and
 * Reset fills every slot with one value.
 */
using System;
using System.Linq;

namespace Scan.Helpers;

public class MovingAverage(int length)
{
    private readonly float[] values = new float[length];
    private int next;

    public void Add(float value)
    {
        this.values[this.next] = value;
        this.next = (this.next + 1) % this.values.Length;
    }

    public float GetAverage() => this.values.Average();

    public void Reset(float value) => Array.Fill(this.values, value);
}
