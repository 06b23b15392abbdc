/*
 * Spawns and tracks player-side soldier actors from the prefab pool. CreateActor starts most
 * troops at a fixed off-screen point and snaps the requested position to a walkable grid cell for
 * the spawn target. It copies troop stats and sounds, then runs Initialise, which enables the nav
 * agent and registers the instance once in a static list with a rising id. Entries stay listed
 * until OnDestroy, so the living count tests each one. Subclasses draw floor rings with the lazy
 * line renderer and GenerateCircle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Soldier : RomanActorBase
{
	public static int _pNumLivingSoldiers
	{
		get
		{
			int livingCount = 0;
			for (int i = 0; i < Soldier._soliders.Count; i++)
			{
				if (!(Soldier._soliders[i] == null) && Soldier._soliders[i]._pIsAlive)
				{
					livingCount++;
				}
			}
			return livingCount;
		}
	}

	protected LineRenderer _pLineRenderer
	{
		get
		{
			// Reuses an existing LineRenderer; only one this code adds gets the FloorCircles
			// material from Resources.
			if (this._lineRenderer == null)
			{
				this._lineRenderer = base.gameObject.GetComponent<LineRenderer>();
				if (this._lineRenderer == null)
				{
					this._lineRenderer = base.gameObject.AddComponent<LineRenderer>();
					this._lineRenderer.material = (Material)Resources.Load("FloorCircles");
				}
			}
			return this._lineRenderer;
		}
	}

	public static ActorBase CreateActor(string prefabName, Vector3 position)
	{
		return ActorBase.CreateActor(prefabName, position, Quaternion.identity);
	}

	public static ActorBase CreateActor(string prefabName, Vector3 position, Quaternion rotation, eBehaviourProject attackBehaviour, eBehaviourProject moveBehaviour, TroopData data)
	{
		if (string.IsNullOrEmpty(prefabName))
		{
			return null;
		}
		Vector3 startPosition = position;
		bool spawnsOffScreen = true;
		// Troop data named CATO or MACRO spawns at the requested position. All other troops,
		// including those with null data, start at the controller's off-screen player spawn point.
		if (data != null && (data._name == "CATO" || data._name == "MACRO"))
		{
			spawnsOffScreen = false;
		}
		if (spawnsOffScreen)
		{
			startPosition = BattleGameplayController._pInstance.offscreenPlayerSpawnPoint.position;
		}
		GameObject soldierObject = PrepopulatedObjectPool.Instance.getObject(prefabName, startPosition);
		if (soldierObject == null)
		{
			return null;
		}
		Soldier soldier = soldierObject.GetComponent<Soldier>();
		if (soldier == null)
		{
			UnityEngine.Object.Destroy(soldierObject);
			return null;
		}
		GridManager gridManagerRef = BattleGameplayController._pInstance.gridManagerRef;
		// The spawn target is the nearest grid cell to the requested position, moved to a walkable
		// neighbour when needed; _actorLastPos keeps the raw position.
		Vector2 nearestGridIndiciesToWorldPos = gridManagerRef.getNearestGridIndiciesToWorldPos(position);
		nearestGridIndiciesToWorldPos = Soldier.FindNearestValidNode(nearestGridIndiciesToWorldPos);
		soldier._pSpawnPos = gridManagerRef.getGridPosition((int)nearestGridIndiciesToWorldPos.x, (int)nearestGridIndiciesToWorldPos.y);
		soldier._actorLastPos = position;
		soldier.transform.forward = rotation * Vector3.forward;
		soldier._lookAtPosActual = soldier._pLookOrigin + soldier.transform.forward * 50f;
		soldier.defaultMoveBehaviour = moveBehaviour;
		soldier.defaultAttackBehaviour = attackBehaviour;
		if (data != null)
		{
			soldier.deathSoundGroup = data._combatStats.deathSoundGroup;
			soldier.takeHitSoundGroup = data._combatStats.takeHitSoundGroup;
			soldier.onMeleeSoundGroup = data._combatStats.onMeleeSoundGroup;
			soldier._healthMaxBase = data._combatStats._hitPoints;
			soldier._pHealth = soldier._healthMaxBase;
			soldier.baseDamage = data._combatStats._attack;
			soldier._pTroopData = data;
			Debug.Log("Setting: " + soldier.name + " hp: " + soldier._pHealthMax);
		}
		soldier._agent.enabled = false;
		soldier.gameObject.SetActive(true);
		// The pool's getObject already activated it, so OnEnable ran Initialise with the last life's
		// troop data; it runs again with this one's equipment and turns the agent back on.
		soldier.Initialise();
		return soldier;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Soldier._soliders.Remove(this);
	}

	private static Vector2 FindNearestValidNode(Vector2 node)
	{
		GridManager gridManagerRef = BattleGameplayController._pInstance.gridManagerRef;
		// Searches straight lines only: first along x at offsets 1 to 4, trying +x then -x, then
		// along y the same way, with no diagonals. From (4,2) it tries (5,2), (3,2), (6,2), (2,2)
		// and so on, then (4,3), (4,1) and so on. It returns the input node when nothing is found.
		if (gridManagerRef.IsWalkable((int)node.x, (int)node.y))
		{
			return node;
		}
		int offset = 1;
		while (offset < 5)
		{
			int x = (int)node.x + offset;
			int y = (int)node.y;
			if (gridManagerRef.Exists(x, y) && gridManagerRef.IsWalkable(x, y))
			{
				return new Vector2(x, y);
			}
			x = (int)node.x - offset;
			if (gridManagerRef.Exists(x, y) && gridManagerRef.IsWalkable(x, y))
			{
				return new Vector2(x, y);
			}
			offset++;
		}
		offset = 1;
		while (offset < 5)
		{
			int x = (int)node.x;
			int y = (int)node.y + offset;
			if (gridManagerRef.Exists(x, y) && gridManagerRef.IsWalkable(x, y))
			{
				return new Vector2(x, y);
			}
			y = (int)node.y - offset;
			if (gridManagerRef.Exists(x, y) && gridManagerRef.IsWalkable(x, y))
			{
				return new Vector2(x, y);
			}
			offset++;
		}
		return node;
	}

	public override void Initialise()
	{
		base.Initialise();
		// The actor type comes from the inspector field actorType, which defaults to SOLIDER.
		this._actorType = this.actorType;
		this._agent.enabled = true;
		// Contains keeps a reused pooled instance from being listed twice or given a new id.
		if (!Soldier._soliders.Contains(this))
		{
			Soldier._soliders.Add(this);
			this._idSoldier = Soldier._nextIdSoldier++;
		}
	}

	public override void ReturnActor()
	{
		PrepopulatedObjectPool.Instance.disposeOfObject(base.gameObject);
	}

	protected void GenerateCircle(float range)
	{
		float step = 0.5f;
		// With step 0.5, 2π/0.5 ≈ 12.57 gives vertexMax 13. Angles 0 to 6.0 fill points 0 to 12,
		// and point 13 repeats point 0 to close the ring, using all 14 vertices.
		int vertexMax = (int)(Mathf.PI * 2f / step) + 1;
		float radius = range;
		this._pLineRenderer.enabled = true;
		this._pLineRenderer.useWorldSpace = false;
		this._pLineRenderer.SetColors(Color.white, Color.white);
		this._pLineRenderer.SetWidth(0.2f, 0.2f);
		this._pLineRenderer.SetVertexCount(vertexMax + 1);
		Vector3 startingPoint = Vector3.zero;
		int i = 0;
		for (float angle = 0f; angle < Mathf.PI * 2f; angle += step)
		{
			if (i >= vertexMax)
			{
				break;
			}
			float x = radius * Mathf.Cos(angle);
			float z = radius * Mathf.Sin(angle);
			// Points are in the actor's local space, 0.1 above its origin.
			Vector3 point = new Vector3(x, 0.1f, z);
			if (i == 0)
			{
				startingPoint = point;
			}
			this._pLineRenderer.SetPosition(i, point);
			i++;
		}
		this._pLineRenderer.SetPosition(i, startingPoint);
	}

	protected static int _nextIdSoldier = 0;

	protected static List<Soldier> _soliders = new List<Soldier>();

	public ActorBaseProject.EActorType actorType = ActorBaseProject.EActorType.SOLIDER;

	protected int _idSoldier;

	private LineRenderer _lineRenderer;
}
