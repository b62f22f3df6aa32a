/// <summary>
/// Kinds of shape; each SelectUiBase panel and each ShapeDP keeps one of these values.
/// </summary>
public enum ShapeType { Rectangle, Circle, Line, Text, MeasureArrow, PointOfView, Pool }
