/// <summary>
/// The anchor point or center of a geometric object
/// </summary>
public enum GeometricAnchorPoint
{
	/// <summary>
	/// The values run row by row, top to bottom, and left to right within each row.
	/// </summary>
	TOP_LEFT = 0,
	TOP_CENTER = 1,
	TOP_RIGHT = 2,
	MIDDLE_LEFT = 3,
	MIDDLE_CENTER = 4,
	MIDDLE_RIGHT = 5,
	BOTTOM_LEFT = 6,
	BOTTOM_CENTER = 7,
	BOTTOM_RIGHT = 8
}
