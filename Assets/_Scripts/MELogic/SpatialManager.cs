/*
 * Buckets units into a grid of integer cells, each cell a linked list, sized map width+1 by
 * height+1. RegisterUnit moves a unit into the cell containing its current position and records
 * that cell on the unit. GetUnitsInCutoffRadius lazily yields every unit in the square block of
 * cells that covers a radius.
 */
using System.Collections.Generic;

public class SpatialManager
{
	public SpatialManager(MEMap map)
	{
		this.sizeX = map.GetDefinition().width + 1;
		this.sizeY = map.GetDefinition().height + 1;
		this.voxels = new SpatialManager.SpatialInfo[this.sizeX, this.sizeY];
		for (int i = 0; i < this.sizeX; i++)
		{
			for (int j = 0; j < this.sizeY; j++)
			{
				this.voxels[i, j] = new SpatialManager.SpatialInfo();
			}
		}
	}

	private SpatialManager.SpatialInfo GetSetForPos(float x, float y)
	{
		// Truncating to int maps (3.7, 2.2) to cell [3,2].
		return this.voxels[(int)x, (int)y];
	}

	public void RegisterUnit(MEUnit unit)
	{
		SpatialManager.SpatialInfo setForPos = this.GetSetForPos(unit.mapPosition.x, unit.mapPosition.y);
		// The unit is relinked only when its cell has changed, so calling this every tick costs
		// nothing while it stays inside one cell.
		if (setForPos != unit.spatialInfo)
		{
			if (unit.spatialInfo != null)
			{
				unit.spatialInfo.Remove(unit);
			}
			setForPos.AddFirst(unit);
			unit.spatialInfo = setForPos;
		}
	}

	public void RemoveUnit(MEUnit unit)
	{
		if (unit.spatialInfo != null)
		{
			unit.spatialInfo.Remove(unit);
		}
	}

	public IEnumerable<MEUnit> GetUnitsInCutoffRadius(float posX, float posY, float cutoffRadius)
	{
		// The bounds form a clamped square, not a circle, so callers get extra units at the
		// corners. Position (5.5, 5.5) with radius 2 scans cells 3 to 7 on each axis.
		int x0 = (int)(posX - cutoffRadius);
		if (x0 < 0)
		{
			x0 = 0;
		}
		int x1 = (int)(posX + cutoffRadius);
		if (x1 >= this.sizeX)
		{
			x1 = this.sizeX - 1;
		}
		int y0 = (int)(posY - cutoffRadius);
		if (y0 < 0)
		{
			y0 = 0;
		}
		int y1 = (int)(posY + cutoffRadius);
		if (y1 >= this.sizeY)
		{
			y1 = this.sizeY - 1;
		}
		for (int x = x0; x <= x1; x++)
		{
			for (int y = y0; y <= y1; y++)
			{
				if (this.voxels[x, y].Count > 0)
				{
					// The iterator is lazy. Calling RegisterUnit or RemoveUnit during enumeration
					// changes a list being walked, and the LinkedList enumerator then throws
					// InvalidOperationException.
					foreach (MEUnit unit in this.voxels[x, y])
					{
						yield return unit;
					}
				}
			}
		}
		yield break;
	}

	private int sizeX;

	private int sizeY;

	private SpatialManager.SpatialInfo[,] voxels;

	public class SpatialInfo : LinkedList<MEUnit>
	{
	}
}
