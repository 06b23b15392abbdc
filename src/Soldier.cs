using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player soldier kept in a static registry that is used to count the living.
/// </summary>
public class Soldier : RomanActorBase
{
	public static int _pNumLivingSoldiers
	{
		get
		{
			int num = 0;
			for (int i = 0; i < Soldier._soliders.Count; i++)
			{
				// Destroyed entries can linger until OnDestroy runs, so null items are skipped.
				if (!(Soldier._soliders[i] == null) && Soldier._soliders[i]._pIsAlive)
				{
					num++;
				}
			}
			return num;
		}
	}

	protected LineRenderer _pLineRenderer
	{
		get
		{
			if (this._lineRenderer == null)
			{
				this._lineRenderer = base.gameObject.GetComponent<LineRenderer>();
				if (this._lineRenderer == null)
				{
					this._lineRenderer = base.gameObject.AddComponent<LineRenderer>();
					// An added renderer gets the floor-circle material; one already on the object
					// is used as it is.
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
		Vector3 position2 = position;
		bool flag = true;
		// Only units named CATO or MACRO appear at the requested spot; all others start at the
		// offscreen spawn point and walk in.
		if (data != null && (data._name == "CATO" || data._name == "MACRO"))
		{
			flag = false;
		}
		if (flag)
		{
			position2 = BattleGameplayController._pInstance.offscreenPlayerSpawnPoint.position;
		}
		GameObject @object = PrepopulatedObjectPool.Instance.getObject(prefabName, position2);
		if (@object == null)
		{
			return null;
		}
		Soldier component = @object.GetComponent<Soldier>();
		if (component == null)
		{
			UnityEngine.Object.Destroy(@object);
			return null;
		}
		GridManager gridManagerRef = BattleGameplayController._pInstance.gridManagerRef;
		Vector2 nearestGridIndiciesToWorldPos = gridManagerRef.getNearestGridIndiciesToWorldPos(position);
		// The walk-in target is snapped to a walkable grid cell near the requested spot.
		nearestGridIndiciesToWorldPos = Soldier.FindNearestValidNode(nearestGridIndiciesToWorldPos);
		component._pSpawnPos = gridManagerRef.getGridPosition((int)nearestGridIndiciesToWorldPos.x, (int)nearestGridIndiciesToWorldPos.y);
		component._actorLastPos = position;
		component.transform.forward = rotation * Vector3.forward;
		component._lookAtPosActual = component._pLookOrigin + component.transform.forward * 50f;
		component.defaultMoveBehaviour = moveBehaviour;
		component.defaultAttackBehaviour = attackBehaviour;
		if (data != null)
		{
			component.deathSoundGroup = data._combatStats.deathSoundGroup;
			component.takeHitSoundGroup = data._combatStats.takeHitSoundGroup;
			component.onMeleeSoundGroup = data._combatStats.onMeleeSoundGroup;
			component._healthMaxBase = data._combatStats._hitPoints;
			component._pHealth = component._healthMaxBase;
			component.baseDamage = data._combatStats._attack;
			component._pTroopData = data;
			Debug.Log("Setting: " + component.name + " hp: " + component._pHealthMax);
		}
		// The agent stays off until Initialise, so the pooled object does not snap to the mesh on
		// activation.
		component._agent.enabled = false;
		component.gameObject.SetActive(true);
		// The pool's getObject already activated it, so OnEnable ran Initialise with the last life's
		// troop data; it runs again with this one's equipment and turns the agent back on.
		component.Initialise();
		return component;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Soldier._soliders.Remove(this);
	}

	/// <summary>
	/// Tries up to 4 cells left and right on the same row, then up to 4 up and down on the same
	/// column; if all fail, the node is returned unchanged.
	/// </summary>
	private static Vector2 FindNearestValidNode(Vector2 node)
	{
		GridManager gridManagerRef = BattleGameplayController._pInstance.gridManagerRef;
		if (gridManagerRef.IsWalkable((int)node.x, (int)node.y))
		{
			return node;
		}
		int num = 1;
		while (num < 5)
		{
			int num2 = (int)node.x + num;
			int y = (int)node.y;
			if (gridManagerRef.Exists(num2, y) && gridManagerRef.IsWalkable(num2, y))
			{
				return new Vector2((float)num2, (float)y);
			}
			num2 = (int)node.x - num;
			if (gridManagerRef.Exists(num2, y) && gridManagerRef.IsWalkable(num2, y))
			{
				return new Vector2((float)num2, (float)y);
			}
			num++;
		}
		num = 1;
		while (num < 5)
		{
			int x = (int)node.x;
			int num3 = (int)node.y + num;
			if (gridManagerRef.Exists(x, num3) && gridManagerRef.IsWalkable(x, num3))
			{
				return new Vector2((float)x, (float)num3);
			}
			num3 = (int)node.y - num;
			if (gridManagerRef.Exists(x, num3) && gridManagerRef.IsWalkable(x, num3))
			{
				return new Vector2((float)x, (float)num3);
			}
			num++;
		}
		return node;
	}

	public override void Initialise()
	{
		base.Initialise();
		this._actorType = this.actorType;
		this._agent.enabled = true;
		// Pooled objects are initialised again on reuse; the check keeps one entry and one id per
		// instance.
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
		float num = 0.5f;
		// With a 0.5 rad step, 2π/0.5 ≈ 12.57 gives 13 points, and one extra vertex closes the
		// loop back to the first.
		int num2 = (int)(6.2831855f / num) + 1;
		float d = range;
		this._pLineRenderer.enabled = true;
		this._pLineRenderer.useWorldSpace = false;
		this._pLineRenderer.SetColors(Color.white, Color.white);
		this._pLineRenderer.SetWidth(0.2f, 0.2f);
		this._pLineRenderer.SetVertexCount(num2 + 1);
		Vector3 zero = Vector3.zero;
		int i = 0;
		for (float num3 = 0f; num3 < 6.2831855f; num3 += num)
		{
			if (i >= num2)
			{
				break;
			}
			float x = d * Mathf.Cos(num3);
			float z = d * Mathf.Sin(num3);
			Vector3 vector = new Vector3(x, 0.1f, z);
			if (i == 0)
			{
				zero = vector;
			}
			this._pLineRenderer.SetPosition(i, vector);
			i++;
		}
		this._pLineRenderer.SetPosition(i, zero);
	}

	protected static int _nextIdSoldier = 0;

	protected static List<Soldier> _soliders = new List<Soldier>();

	public ActorBaseProject.EActorType actorType = ActorBaseProject.EActorType.SOLIDER;

	protected int _idSoldier;

	private LineRenderer _lineRenderer;
}
