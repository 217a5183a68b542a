using System;
using System.Collections.Generic;

/// <summary>
/// A time span tagged with an ID and an optional track event. Both ends are inclusive.
/// </summary>
public class Range
{
    public TimeCode Start { get; set; }
    public TimeCode End { get; set; }
    public string ID { get; set; } // Unique identifier for each range
    public CalsaVel.Vegas.TrackEvent TrackEvent { get; set; }

    // Constructor for Range class
    public Range(TimeCode start, TimeCode end, string id, CalsaVel.Vegas.TrackEvent trackEvent = null)
    {
        Start = start;
        End = end;
        ID = id;
        TrackEvent = trackEvent;

    }

    // Check if a value is within the range
    public bool Contains(TimeCode value)
    {
        // Inclusive at both ends, so a value equal to Start or End counts as inside.
        return value >= Start && value <= End;
    }

    // Check if this range overlaps with another range
    public bool Overlaps(Range other)
    {
        // This test is inclusive, so two ranges that only share an end point still count as
        // overlapping.
        return Start <= other.End && other.Start <= End;
    }

    // Check if this range is covered by another range
    public bool IsCoveredBy(Range other)
    {
        return Start >= other.Start && End <= other.End;
    }

    // Override ToString for easier debugging
    public override string ToString()
    {
        return $"Range ID: {ID}, [{Start}, {End}]";
    }
}

// Class to manage a collection of ranges, ensuring uniqueness
public class RangeList : System.Collections.IEnumerable
{
    /// <summary>
    /// Stored ranges are never removed, and later additions only fill gaps between them.
    /// </summary>
    private List<Range> _ranges;              // List of ranges
    /// <summary>
    /// Boundaries build up across calls and are never cleared, so earlier inputs keep splitting
    /// later ranges.
    /// </summary>
    private SortedSet<TimeCode> _boundaries;  // Sorted set of unique boundaries

    // Constructor for RangeList
    public RangeList()
    {
        _ranges = new List<Range>();
        _boundaries = new SortedSet<TimeCode>();
    }

    // Split the new range into unique segments based on boundaries
    public List<Range> SplitRange(Range newRange)
    {
        // Cuts the new range at every known boundary. When Start equals End, there are no
        // segments, so Add stores nothing.
        List<Range> splitRanges = new List<Range>();

        // Collect boundaries from existing ranges and the new range
        foreach (var range in _ranges)
        {
            _boundaries.Add(range.Start);
            _boundaries.Add(range.End);
        }

        _boundaries.Add(newRange.Start);
        _boundaries.Add(newRange.End);

        // Generate unique ranges by iterating over boundaries
        var sortedBoundaries = new List<TimeCode>(_boundaries);
        sortedBoundaries.Sort(); // Ensure boundaries are sorted

        // Create unique segments based on boundaries
        for (int i = 1; i < sortedBoundaries.Count; i++)
        {
            TimeCode start = sortedBoundaries[i - 1];
            // Each segment stops one nanosecond before the next boundary. Example: a new [0,100]
            // on an empty list gives the single segment [0,99].
            TimeCode end = sortedBoundaries[i] - TimeCode.FromTimecode(CalsaVel.Vegas.Timecode.FromNanos(1)); // Avoid overlapping end

            // Only include segments within the new range
            if (start >= newRange.Start && end <= newRange.End)
            {
                splitRanges.Add(new Range(start, end, newRange.ID, newRange.TrackEvent)); // Tag with newRange's ID
            }
        }

        return splitRanges;
    }

    // Add a new range, ensuring uniqueness by not covering existing ranges
    public void Add(Range newRange)
    {
        // Split the new range into unique segments
        List<Range> uniqueSegments = SplitRange(newRange);

        // Add only unique segments that don't overlap with existing ranges
        foreach (var segment in uniqueSegments)
        {
            // A segment is stored only if it touches no stored range. Example: with [0,99] stored
            // and 0 and 100 already in the boundaries, adding [50,150] gives [50,98], [99,99] and
            // [100,149]. Only [100,149] is stored.
            bool isUnique = true;

            // Check if this segment is already covered by any existing range
            foreach (var existingRange in _ranges)
            {
                if (existingRange.Overlaps(segment))
                {
                    isUnique = false; // Mark as not unique if it overlaps
                    break;
                }
            }

            // Only add if it's a unique segment
            if (isUnique)
            {
                _ranges.Add(segment);
            }
        }
    }

    // Check if a value is in any of the ranges
    public bool IsInRanges(TimeCode value)
    {
        foreach (var range in _ranges)
        {
            if (range.Contains(value))
            {
                return true;
            }
        }
        return false;
    }

    // Print all ranges
    public void PrintRanges()
    {
        Console.WriteLine("Ranges in RangeList:");
        foreach (var range in _ranges)
        {
            Console.WriteLine(range);
        }
    }

    // Enumerator over the ranges for foreach
    public System.Collections.IEnumerator GetEnumerator()
    {
        foreach (var range in _ranges)
        {
            yield return range;
        }
    }
}
