/*
 * Stores a fixed minimum and maximum of any comparable type, rejecting construction when the
 * minimum compares greater than the maximum.
 */
using System;
using System.Diagnostics;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Represents a range of values.
    /// </summary>
    /// <typeparam name="TValue">The type of value defining the range.</typeparam>
    [DebuggerDisplay("Minimum: {Minimum}, Maximum: {Maximum}")]
    public class Range<TValue> where TValue : IComparable<TValue>
    {
        TValue m_minimum;
        TValue m_maximum;

        public Range(TValue minimum, TValue maximum)
        {
            // Equal bounds are allowed: (5, 5) passes, while (6, 5) throws. For a reference type,
            // a null minimum throws NullReferenceException here.
            if (minimum.CompareTo(maximum) > 0)
                throw new ArgumentOutOfRangeException("minimum", "The value of the minimum parameter must be less than or equal to the value of the maximum parameter.");
            m_minimum = minimum;
            m_maximum = maximum;
        }

        public TValue Minimum { get { return m_minimum; } }
        public TValue Maximum { get { return m_maximum; } }
    }
}
