/// <summary>
/// Base for objects placed on the grid, holding a Point location, exposing its X and Y and printing
/// it as (x, y).
/// </summary>
public abstract class GridObject {
    public Point Location;

    public GridObject(Point location) {
        Location = location;
    }

    public GridObject(int x, int y) : this(new Point(x, y)) {}

    public int X {
        get { return Location.X; }
    }

    public int Y {
        get { return Location.Y; }
    }

    public override string ToString() {
        return string.Format("({0}, {1})", X, Y);
    }
}
