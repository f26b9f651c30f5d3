using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An immutable path built one step at a time by PathFinder. It enumerates from the destination
/// (the last step added) back to the start, so index 0 of GetAsList is the destination and the
/// last index is the start.
/// </summary>
public class Path<T> : IEnumerable<T>
{
    private Path<T> previousSteps;

    public T LastStep { get; private set; }
    public int TotalCost { get; private set; }

    /// <summary>
    /// Set by PathFinder on the path it returns: false when the destination itself may not be
    /// entered (blocked, or impassable), though the path leads up to it.
    /// </summary>
    public bool canMoveTo { get; set; }

    private Path(T lastStep, Path<T> previousSteps, int totalCost)
    {
        LastStep = lastStep;
        this.previousSteps = previousSteps;
        TotalCost = totalCost;
    }

    public Path(T start) : this(start, null, 0) {}

    public Path<T> AddStep(T step, int stepCost)
    {
        return new Path<T>(step, this, TotalCost + stepCost);
    }

    public List<T> GetAsList()
    {
        return this.ToList();
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (Path<T> p = this; p != null; p = p.previousSteps)
        {
            yield return p.LastStep;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
