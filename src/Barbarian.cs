/*
 * Spawns and tracks enemy barbarian actors drawn from a prefab pool. CreateActor takes a pooled
 * object and can place its body at an off-screen point while keeping the requested spot as its
 * spawn position. It then copies troop stats onto the actor. Initialise adds each instance once to
 * a static registry with a rising id, and OnDestroy removes it. ReturnActor only hands the object
 * back to the pool, so the living count has to test each listed entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Barbarian : TribeActorBase
{
	public static List<Barbarian> _pAllBarbarians
	{
		get
		{
			return Barbarian._barbarians;
		}
	}

	/// <summary>
	/// Counts registry entries that are still alive; Unity's overloaded null check also skips
	/// destroyed objects.
	/// </summary>
	public static int _pNumLivingBarbarians
	{
		get
		{
			int livingCount = 0;
			for (int i = 0; i < Barbarian._barbarians.Count; i++)
			{
				if (!(Barbarian._barbarians[i] == null) && Barbarian._barbarians[i]._pIsAlive)
				{
					livingCount++;
				}
			}
			return livingCount;
		}
	}

	public int _pIdBarbarian
	{
		get
		{
			return this._idBarbarian;
		}
	}

	public static ActorBase CreateActor(string prefabName, Vector3 position)
	{
		return ActorBase.CreateActor(prefabName, position, Quaternion.identity);
	}

	/// <summary>
	/// Returns null for an empty prefab name, an empty pool result, or a pooled object without a
	/// Barbarian component, which is then destroyed.
	/// </summary>
	public static ActorBase CreateActor(string prefabName, Vector3 position, Quaternion rotation, eBehaviourProject attackBehaviour, eBehaviourProject moveBehaviour, TroopData data, bool spawnsOffScreen)
	{
		if (string.IsNullOrEmpty(prefabName))
		{
			return null;
		}
		Vector3 startPosition = position;
		if (spawnsOffScreen)
		{
			startPosition = BattleGameplayController._pInstance.GetNearestEnemyOffscreenPoint(position);
		}
		GameObject barbarianObject = PrepopulatedObjectPool.Instance.getObject(prefabName, startPosition);
		if (barbarianObject == null)
		{
			return null;
		}
		Barbarian barbarian = barbarianObject.GetComponent<Barbarian>();
		if (barbarian == null)
		{
			UnityEngine.Object.Destroy(barbarianObject);
			return null;
		}
		// The spawn position keeps the requested point even when the body starts off-screen, so
		// movement has a place to walk to.
		barbarian._pSpawnPos = position;
		barbarian._actorLastPos = position;
		barbarian.transform.forward = rotation * Vector3.forward;
		barbarian._lookAtPosActual = barbarian._pLookOrigin + barbarian.transform.forward * 50f;
		barbarian.defaultMoveBehaviour = moveBehaviour;
		barbarian.defaultAttackBehaviour = attackBehaviour;
		barbarian._agent.enabled = false;
		// Without troop data the prefab's own health and damage values stay.
		if (data != null)
		{
			barbarian._healthMaxBase = data._combatStats._hitPoints;
			barbarian._pHealth = barbarian._healthMaxBase;
			barbarian.baseDamage = data._combatStats._attack;
			barbarian._pTroopData = data;
			Debug.Log("Setting: " + barbarian.name + " hp: " + barbarian._pHealthMax);
		}
		barbarian.gameObject.SetActive(true);
		return barbarian;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Barbarian._barbarians.Remove(this);
	}

	public override void Initialise()
	{
		base.Initialise();
		this._actorType = ActorBaseProject.EActorType.BARBARIAN;
		if (!Barbarian._barbarians.Contains(this))
		{
			Barbarian._barbarians.Add(this);
			// Post-increment: the first barbarian gets id 0 and the next gets 1; the counter only
			// goes up, so ids are not reused.
			this._idBarbarian = Barbarian._nextIdBarbarian++;
		}
	}

	protected override void InflictDeathBlow()
	{
		BattleGameplayController._pInstance.OnEnemyDeath();
		base.InflictDeathBlow();
	}

	public override void ReturnActor()
	{
		PrepopulatedObjectPool.Instance.disposeOfObject(base.gameObject);
	}

	private static int _nextIdBarbarian = 0;

	private static List<Barbarian> _barbarians = new List<Barbarian>();

	private int _idBarbarian;
}
