using System;

// Wrapper class for Timecode
[Serializable]
public class TimeCode : IComparable<TimeCode>
{
    // Properties for frame count and frame rate
    public long FrameCount { get; set; }
    public double FrameRate { get; set; }

    // Property for nanosecond value
    public long Nanos { get; set; }

    // Property for time code text representation
    public string Text
    {
        get
        {
            return FormatTimeCode();
        }
    }

    // Constructor for TimeCode class
    public TimeCode()
    {
        Nanos = 0;       // Set Nanos to 0
        FrameCount = 0;  // Set FrameCount to 0
        FrameRate = 0.0; // Set FrameRate to 0
    }

    // Constructor for TimeCode class
    public TimeCode(long nanos, long frameCount, double frameRate)
    {
        Nanos = nanos;              // Set Nanos
        FrameCount = frameCount;    // Set FrameCount
        FrameRate = frameRate;      // Set FrameRate
    }

    // Method to format the Time Code into a string representation
    private string FormatTimeCode()
    {
        // Text is rebuilt from Nanos on every read. FrameCount and FrameRate play no part in it.
        CalsaVel.Vegas.Timecode timecode = CalsaVel.Vegas.Timecode.FromNanos(Nanos);
        return timecode.ToPositionString();
    }

    public static TimeCode FromTimecode(CalsaVel.Vegas.Timecode timecode)
    {
        TimeCode newTimeCode = new TimeCode
        {
            FrameCount = timecode.FrameCount,
            FrameRate = timecode.FrameRate,
            Nanos = timecode.Nanos
        };
        return newTimeCode;
    }

    // Method to return the text representation of the Time Code
    public override string ToString()
    {
        return Text;
    }

    // Compare two TimeCode objects
    public int CompareTo(TimeCode other)
    {
        // A null other sorts before any instance.
        if (other == null)
            return 1;
        // Ordering, equality and all comparison operators use Nanos only. FrameCount and FrameRate
        // never affect them.
        return this.Nanos.CompareTo(other.Nanos);
    }

    // Operator overloading for the plus sign
    public static TimeCode operator +(TimeCode timeCode1, TimeCode timeCode2)
    {
        // Error handling for null inputs
        if (timeCode1 == null || timeCode2 == null)
        {
            throw new ArgumentNullException("Both TimeCode objects must be non-null");
        }

        // Find the frameRate to use
        double frameRate =  timeCode1.FrameRate;
        if (timeCode1.FrameRate != timeCode2.FrameRate)
        {
            // Mixed rates keep the higher one. Example: 25 and 30 give 30. FrameCount is summed as
            // is, without converting between rates.
            frameRate = timeCode1.FrameRate > timeCode2.FrameRate ? timeCode1.FrameRate : timeCode2.FrameRate;
        }

        // Return a new TimeCode object with summed values
        TimeCode result = new TimeCode
        {
            FrameCount = timeCode1.FrameCount + timeCode2.FrameCount,
            FrameRate = frameRate, 
            Nanos = timeCode1.Nanos + timeCode2.Nanos
        };
        return result;
    }

    // Operator overloading for the minus sign
    public static TimeCode operator -(TimeCode timeCode1, TimeCode timeCode2)
    {
        // Error handling for null inputs
        if (timeCode1 == null || timeCode2 == null)
        {
            throw new ArgumentNullException("Both TimeCode objects must be non-null");
        }

        // Find the frameRate to use
        double frameRate = timeCode1.FrameRate;
        if (timeCode1.FrameRate != timeCode2.FrameRate)
        {
            // Same rule as addition. Nanos goes negative when the right operand is later.
            frameRate = timeCode1.FrameRate > timeCode2.FrameRate ? timeCode1.FrameRate : timeCode2.FrameRate;
        }

        // Return a new TimeCode object with subtracted values
        TimeCode result = new TimeCode
        {
            FrameCount = timeCode1.FrameCount - timeCode2.FrameCount,
            FrameRate = frameRate, 
            Nanos = timeCode1.Nanos - timeCode2.Nanos
        };
        return result;
    }

    // Operator overloading for greater than
    public static bool operator >(TimeCode timeCode1, TimeCode timeCode2)
    {
        // Error handling for null inputs
        if (timeCode1 == null || timeCode2 == null)
        {
            // The relational operators throw on null, while == and != accept it.
            throw new ArgumentNullException("Both TimeCode objects must be non-null");
        }

        // Compare based on nanos
        return timeCode1.Nanos > timeCode2.Nanos;
    }

    // Operator overloading for less than
    public static bool operator <(TimeCode timeCode1, TimeCode timeCode2)
    {
        // Error handling for null inputs
        if (timeCode1 == null || timeCode2 == null)
        {
            throw new ArgumentNullException("Both TimeCode objects must be non-null");
        }

        // Compare based on nanos
        return timeCode1.Nanos < timeCode2.Nanos;
    }

    // Operator overloading for less than or equal to
    public static bool operator <=(TimeCode timeCode1, TimeCode timeCode2)
    {
        // Error handling for null inputs
        if (timeCode1 == null || timeCode2 == null)
        {
            throw new ArgumentNullException("Both TimeCode objects must be non-null");
        }

        // Compare based on nanos
        return timeCode1.Nanos <= timeCode2.Nanos;
    }

    // Operator overloading for greater than or equal to
    public static bool operator >=(TimeCode timeCode1, TimeCode timeCode2)
    {
        // Error handling for null inputs
        if (timeCode1 == null || timeCode2 == null)
        {
            throw new ArgumentNullException("Both TimeCode objects must be non-null");
        }

        // Compare based on nanos
        return timeCode1.Nanos >= timeCode2.Nanos;
    }

    // Operator overloading for equality (==)
    public static bool operator ==(TimeCode timeCode1, TimeCode timeCode2)
    {
        // Two nulls compare equal, and a null and an instance never do. Unlike the relational
        // operators, this never throws.
        return timeCode1?.Nanos == timeCode2?.Nanos;
    }

    // Operator overloading for inequality (!=)
    public static bool operator !=(TimeCode timeCode1, TimeCode timeCode2)
    {
        return !(timeCode1?.Nanos == timeCode2?.Nanos);
    }

    // Method for equality comparison with another TimeCode
    public bool Equals(TimeCode other)
    {
        return this.Nanos == other?.Nanos;
    }

    // Method for equality comparison with another object
    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        return obj is TimeCode && Equals((TimeCode)obj);
    }

    // Method for getting hash code of TimeCode
    public override int GetHashCode()
    {
        // A constant hash stays consistent with Equals, which compares only Nanos.
        return 0;
    }
}
