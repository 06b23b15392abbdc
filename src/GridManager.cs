/*
 * Lays out a rectangular grid of world points between two corner transforms and precomputes, per
 * cell, navmesh walkability and surrounding open space. Positions are built lazily or in Start,
 * and the per-cell info needs the positions to exist first. Cells are stored row-major, with index
 * = row * _numColoums + column. Lookups clamp indices rather than throwing. Two nearest-point
 * searches map world positions back to cells.
 */
using UnityEngine;

public class GridManager : MonoBehaviour
{
	public static GridManager Instance
	{
		get
		{
			return GridManager._instance;
		}
	}

	private void setGridPositions()
	{
		if (this.topLeft == null || this.bottomRight == null)
		{
			return;
		}
		// Column 0 sits at topLeft x and row 0 at bottomRight z, with y left at 0. With corners at
		// x 0, z 8 and x 16, z 0, 9 columns and 5 rows give spacing 2, so column 2, row 3 is (4,
		// 0, 6) at index 29.
		this._gridPositions = new Vector3[this._numColoums * this._numRows];
		Vector3 cellPosition = Vector3.zero;
		float gridWidth = this.bottomRight.position.x - this.topLeft.position.x;
		float columnSpacing = gridWidth / (this._numColoums - 1);
		float gridDepth = this.topLeft.position.z - this.bottomRight.position.z;
		float rowSpacing = gridDepth / (this._numRows - 1);
		for (int i = 0; i < this._numColoums; i++)
		{
			for (int j = 0; j < this._numRows; j++)
			{
				cellPosition.x = this.topLeft.position.x + columnSpacing * i;
				cellPosition.z = this.bottomRight.position.z + rowSpacing * j;
				this._gridPositions[Mathf.Clamp(j * this._numColoums + i, 0, this._gridPositions.Length - 1)] = cellPosition;
			}
		}
	}

	private void UpdateInfo()
	{
		this._extraInfo = new GridManager.ExtraInfo[this._numColoums * this._numRows];
		for (int i = 0; i < this._numColoums; i++)
		{
			for (int j = 0; j < this._numRows; j++)
			{
				GridManager.ExtraInfo extraInfo = new GridManager.ExtraInfo();
				int cellIndex = Mathf.Clamp(j * this._numColoums + i, 0, this._gridPositions.Length - 1);
				NavMeshHit navMeshHit;
				// A cell is walkable when a Default-area navmesh point lies within 0.1 units of
				// it.
				extraInfo.isWalkable = NavMesh.SamplePosition(this._gridPositions[cellIndex], out navMeshHit, 0.1f, 1 << NavMesh.GetNavMeshLayerFromName("Default"));
				this._extraInfo[cellIndex] = extraInfo;
			}
		}
		for (int column = 0; column < this._numColoums; column++)
		{
			for (int row = 0; row < this._numRows; row++)
			{
				int cellIndex = Mathf.Clamp(row * this._numColoums + column, 0, this._gridPositions.Length - 1);
				// Blocked cells get width 0, and their back space stays 0.
				if (!this.IsWalkable(column, row))
				{
					this._extraInfo[cellIndex].rallySpaceWidth = 0;
				}
				else
				{
					int walkableRowsAbove = 0;
					// Width is the unbroken run of walkable cells through this one in its column.
					for (int rowAbove = row + 1; rowAbove < this._numRows; rowAbove++)
					{
						if (!this.IsWalkable(column, rowAbove))
						{
							break;
						}
						walkableRowsAbove++;
					}
					int walkableRowsBelow = 0;
					for (int rowBelow = row - 1; rowBelow >= 0; rowBelow--)
					{
						if (!this.IsWalkable(column, rowBelow))
						{
							break;
						}
						walkableRowsBelow++;
					}
					// For a column whose rows 0 to 3 are walkable and row 4 isn't, row 1 has 2
					// walkable rows above and 1 below, giving width 4.
					this._extraInfo[cellIndex].rallySpaceWidth = walkableRowsBelow + walkableRowsAbove + 1;
					int walkableColumnsBehind = 0;
					// Back space is the unbroken walkable cells at lower column indices.
					for (int columnBehind = column - 1; columnBehind >= 0; columnBehind--)
					{
						if (!this.IsWalkable(columnBehind, row))
						{
							break;
						}
						walkableColumnsBehind++;
					}
					// At column 3, with columns 1 and 2 walkable but column 0 not, the back space
					// is 2.
					this._extraInfo[cellIndex].rallySpaceBack = walkableColumnsBehind;
				}
			}
		}
	}

	public bool IsWalkable(int x, int z)
	{
		// Out-of-grid coordinates don't throw. A negative index reads cell 0, a too-large one
		// reads the last cell, and x = 9 in row 1 of a 9-column grid reads row 2, column 0. Exists
		// is the bounds test.
		int cellIndex = Mathf.Clamp(z * this._numColoums + x, 0, this._gridPositions.Length - 1);
		return this._extraInfo[cellIndex].isWalkable;
	}

	public bool Exists(int x, int z)
	{
		return x >= 0 && z >= 0 && x < this._numColoums && z < this._numRows;
	}

	public int GetMaxRallySize(int x, int z)
	{
		int cellIndex = Mathf.Clamp(z * this._numColoums + x, 0, this._gridPositions.Length - 1);
		return this._extraInfo[cellIndex].rallySpaceWidth;
	}

	public int GetBackwardsSpaceSize(int x, int z)
	{
		int cellIndex = Mathf.Clamp(z * this._numColoums + x, 0, this._gridPositions.Length - 1);
		return this._extraInfo[cellIndex].rallySpaceBack;
	}

	public Vector3 getGridPosition(int x, int y)
	{
		// Builds positions on demand and returns the origin when the corners are unset.
		if (this._gridPositions == null || this._gridPositions.Length == 0)
		{
			this.setGridPositions();
			if (this._gridPositions == null || this._gridPositions.Length == 0)
			{
				return Vector3.zero;
			}
		}
		int cellIndex = Mathf.Clamp(y * this._numColoums + x, 0, this._gridPositions.Length - 1);
		return this._gridPositions[cellIndex];
	}

	public Vector2 getNearestGridIndiciesToWorldPos(Vector3 worldPos)
	{
		if (this._gridPositions == null || this._gridPositions.Length == 0)
		{
			this.setGridPositions();
		}
		// Linear scan by squared distance. Because of the 999999 start, a point more than about
		// 1000 units from every cell keeps index 0. The index splits into column = i % _numColoums
		// and row = i / _numColoums, so 29 gives (2, 3).
		float nearestSqrDistance = 999999f;
		int cellCount = this._gridPositions.Length;
		int nearestIndex = 0;
		for (int i = 0; i < cellCount; i++)
		{
			float sqrMagnitude = (worldPos - this._gridPositions[i]).sqrMagnitude;
			if (sqrMagnitude < nearestSqrDistance)
			{
				nearestSqrDistance = sqrMagnitude;
				nearestIndex = i;
			}
		}
		return new Vector2(nearestIndex % this._numColoums, nearestIndex / this._numColoums);
	}

	public Vector3 getNearestGridPositionToWorldPos(Vector3 worldPos)
	{
		if (this._gridPositions == null || this._gridPositions.Length == 0)
		{
			this.setGridPositions();
		}
		float nearestSqrDistance = 999999f;
		int cellCount = this._gridPositions.Length;
		// Starts at the input, so when no cell is within about 1000 units the input comes back
		// unchanged.
		Vector3 result = worldPos;
		for (int i = 0; i < cellCount; i++)
		{
			float sqrMagnitude = (worldPos - this._gridPositions[i]).sqrMagnitude;
			if (sqrMagnitude < nearestSqrDistance)
			{
				nearestSqrDistance = sqrMagnitude;
				result = this._gridPositions[i];
			}
		}
		return result;
	}

	private void Awake()
	{
		// The last GridManager to wake becomes the static instance.
		GridManager._instance = this;
	}

	private void Start()
	{
		// Builds positions and walkability only when positions don't exist yet.
		if (this._gridPositions == null || this._gridPositions.Length == 0)
		{
			this.setGridPositions();
			this.UpdateInfo();
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (this.topLeft == null || this.bottomRight == null)
		{
			return;
		}
		// Positions are rebuilt on every draw, so corner edits show at once; green spheres mark
		// walkable cells and red ones blocked cells.
		this.setGridPositions();
		if (this._gridPositions == null || this._gridPositions.Length == 0)
		{
			return;
		}
		// Info built for another grid size is built again, so it covers every position.
		if (this.refreshInfo || (this._extraInfo != null && this._extraInfo.Length != this._gridPositions.Length))
		{
			this.refreshInfo = false;
			this.UpdateInfo();
		}
		for (int i = 0; i < this._gridPositions.Length; i++)
		{
			if (this._extraInfo != null)
			{
				if (this._extraInfo[i].isWalkable)
				{
					Gizmos.color = Color.green;
				}
				else
				{
					Gizmos.color = Color.red;
				}
			}
			Gizmos.DrawSphere(this._gridPositions[i], 0.2f);
		}
	}

	private static GridManager _instance;

	public Transform topLeft;

	public Transform bottomRight;

	public int _numColoums = 9;

	public int _numRows = 5;

	public bool refreshInfo;

	private Vector3[] _gridPositions;

	private GridManager.ExtraInfo[] _extraInfo;

	/// <summary>
	/// A class, so array slots stay null until UpdateInfo fills them.
	/// </summary>
	public class ExtraInfo
	{
		public bool isWalkable;

		public int rallySpaceWidth;

		public int rallySpaceBack;
	}
}
