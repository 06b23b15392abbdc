using UnityEngine;

/// <summary>
/// Holds a columns × rows grid of world points spread between the two corner transforms, plus
/// walkability and rally space for each cell.
/// </summary>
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
		this._gridPositions = new Vector3[this._numColoums * this._numRows];
		Vector3 zero = Vector3.zero;
		float num = this.bottomRight.position.x - this.topLeft.position.x;
		// Spacing divides by (count - 1), so the corners are the first and last cells; a count of
		// 1 divides by zero.
		float num2 = num / (float)(this._numColoums - 1);
		float num3 = this.topLeft.position.z - this.bottomRight.position.z;
		float num4 = num3 / (float)(this._numRows - 1);
		for (int i = 0; i < this._numColoums; i++)
		{
			for (int j = 0; j < this._numRows; j++)
			{
				zero.x = this.topLeft.position.x + num2 * (float)i;
				// Rows start at bottomRight's z, so row 0 is the bottom edge even though the
				// corner is named topLeft.
				zero.z = this.bottomRight.position.z + num4 * (float)j;
				// Cells are stored row-major: index = row * columns + column.
				this._gridPositions[Mathf.Clamp(j * this._numColoums + i, 0, this._gridPositions.Length - 1)] = zero;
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
				int num = Mathf.Clamp(j * this._numColoums + i, 0, this._gridPositions.Length - 1);
				NavMeshHit navMeshHit;
				// A cell is walkable if the Default navmesh layer lies within 0.1 of its point.
				bool isWalkable = NavMesh.SamplePosition(this._gridPositions[num], out navMeshHit, 0.1f, 1 << NavMesh.GetNavMeshLayerFromName("Default"));
				extraInfo.isWalkable = isWalkable;
				this._extraInfo[num] = extraInfo;
			}
		}
		for (int k = 0; k < this._numColoums; k++)
		{
			for (int l = 0; l < this._numRows; l++)
			{
				int num2 = Mathf.Clamp(l * this._numColoums + k, 0, this._gridPositions.Length - 1);
				if (!this.IsWalkable(k, l))
				{
					this._extraInfo[num2].rallySpaceWidth = 0;
				}
				else
				{
					int num3 = 0;
					// Width is the unbroken run of walkable cells through this one in its column.
					for (int m = l + 1; m < this._numRows; m++)
					{
						if (!this.IsWalkable(k, m))
						{
							break;
						}
						num3++;
					}
					int num4 = 0;
					for (int n = l - 1; n >= 0; n--)
					{
						if (!this.IsWalkable(k, n))
						{
							break;
						}
						num4++;
					}
					int rallySpaceWidth = num4 + num3 + 1;
					this._extraInfo[num2].rallySpaceWidth = rallySpaceWidth;
					int num5 = 0;
					// Back space is the unbroken walkable cells at lower column indices.
					for (int num6 = k - 1; num6 >= 0; num6--)
					{
						if (!this.IsWalkable(num6, l))
						{
							break;
						}
						num5++;
					}
					this._extraInfo[num2].rallySpaceBack = num5;
				}
			}
		}
	}

	public bool IsWalkable(int x, int z)
	{
		// Indices are clamped, not range-checked, so out-of-range coordinates read a cell at the
		// array end instead of throwing; use Exists to check bounds.
		int num = Mathf.Clamp(z * this._numColoums + x, 0, this._gridPositions.Length - 1);
		return this._extraInfo[num].isWalkable;
	}

	public bool Exists(int x, int z)
	{
		return x >= 0 && z >= 0 && x < this._numColoums && z < this._numRows;
	}

	public int GetMaxRallySize(int x, int z)
	{
		int num = Mathf.Clamp(z * this._numColoums + x, 0, this._gridPositions.Length - 1);
		return this._extraInfo[num].rallySpaceWidth;
	}

	public int GetBackwardsSpaceSize(int x, int z)
	{
		int num = Mathf.Clamp(z * this._numColoums + x, 0, this._gridPositions.Length - 1);
		return this._extraInfo[num].rallySpaceBack;
	}

	public Vector3 getGridPosition(int x, int y)
	{
		if (this._gridPositions == null || this._gridPositions.Length == 0)
		{
			this.setGridPositions();
			if (this._gridPositions == null || this._gridPositions.Length == 0)
			{
				return Vector3.zero;
			}
		}
		int num = Mathf.Clamp(y * this._numColoums + x, 0, this._gridPositions.Length - 1);
		return this._gridPositions[num];
	}

	public Vector2 getNearestGridIndiciesToWorldPos(Vector3 worldPos)
	{
		if (this._gridPositions == null || this._gridPositions.Length == 0)
		{
			this.setGridPositions();
		}
		// Linear scan over every cell. A point farther than 999999 squared distance from all cells
		// returns cell 0.
		float num = 999999f;
		int num2 = this._gridPositions.Length;
		int num3 = 0;
		for (int i = 0; i < num2; i++)
		{
			float sqrMagnitude = (worldPos - this._gridPositions[i]).sqrMagnitude;
			if (sqrMagnitude < num)
			{
				num = sqrMagnitude;
				num3 = i;
			}
		}
		// Returns (column, row), the reverse of the row-major index.
		return new Vector2((float)(num3 % this._numColoums), (float)(num3 / this._numColoums));
	}

	public Vector3 getNearestGridPositionToWorldPos(Vector3 worldPos)
	{
		if (this._gridPositions == null || this._gridPositions.Length == 0)
		{
			this.setGridPositions();
		}
		float num = 999999f;
		int num2 = this._gridPositions.Length;
		Vector3 result = worldPos;
		for (int i = 0; i < num2; i++)
		{
			float sqrMagnitude = (worldPos - this._gridPositions[i]).sqrMagnitude;
			if (sqrMagnitude < num)
			{
				num = sqrMagnitude;
				result = this._gridPositions[i];
			}
		}
		return result;
	}

	private void Awake()
	{
		GridManager._instance = this;
	}

	private void Start()
	{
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
		// Rebuilds positions every time it draws so the editor shows changes to the corner
		// transforms.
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

	public class ExtraInfo
	{
		public bool isWalkable;

		public int rallySpaceWidth;

		public int rallySpaceBack;
	}
}
