using System.Collections.Generic;
using PPTech;

/// <summary>
/// Scratch grid for path searches over the field's index range; the scene hands it out cleared.
/// </summary>
public class UtilityMap
{
	public struct Cell
	{
		public bool marked;
		public int value;
	}

	public readonly Cell[,] map;

	public readonly Queue<IntVector2> queue = new Queue<IntVector2>();

	public UtilityMap(int width, int height)
	{
		map = new Cell[width, height];
	}
}
