using System;

/// <summary>
/// A board cell: column x, row y. A value type, so a copy can be moved without touching the
/// original. (-1, -1) means off the board or not found.
/// </summary>
public struct Pos2 : IEquatable<Pos2>
{
    public int x;
    public int y;

    public Pos2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public bool Equals(Pos2 other)
    {
        return x == other.x && y == other.y;
    }

    public override bool Equals(object obj)
    {
        return obj is Pos2 && Equals((Pos2)obj);
    }

    public override int GetHashCode()
    {
        return (x * 397) ^ y;
    }

    public static bool operator ==(Pos2 a, Pos2 b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(Pos2 a, Pos2 b)
    {
        return !a.Equals(b);
    }

    public override string ToString()
    {
        return string.Format("[Pos2: x={0}, y={1}]", x, y);
    }
}
