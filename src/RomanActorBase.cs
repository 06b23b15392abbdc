/*
 * Keeps a static registry of Roman actors for closest-actor lookups. Initialise adds each actor
 * and gives it a running id. OnDestroy removes it, and for a dead unit with troop data also drops
 * its prefab name from the controller's deployed backup list.
 */
using UnityEngine;
using System.Collections.Generic;

public class RomanActorBase : ActorBaseProject {

	private static int _nextIdRoman = 0;
	private int	_idRoman;

	private static List<RomanActorBase> _romans = new List<RomanActorBase>();
    private static List<ActorAndDistance> _targetingList = new List<ActorAndDistance>();
    public static List<RomanActorBase> _pRomans { get { return _romans; } }
	public int _pIdRoman { get { return _idRoman; } }

	public static ActorBaseProject getClosestRoman(Vector3 origin, ActorBaseProject ignore = null)
	{
        return ActorAndDistance.getClosestActor<RomanActorBase>(origin, _targetingList, _romans, Vector3.zero, ignore);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
		_romans.Remove(this);

	    if (BattleGameplayController._pInstance != null && _pTroopData != null && !_alive)
	    {
	        BattleGameplayController._pInstance._backupUnitsDeployed.Remove((_pTroopData._prefabName));
	    }
	}

	public override void Initialise ()
	{
		base.Initialise ();
		_agent = GetComponent<NavMeshAgent>();

		// The Contains check stops re-initialisation from adding the actor twice or taking a new
		// id.
		if(!_romans.Contains(this))
		{
			_romans.Add(this);
			_idRoman = _nextIdRoman++;
		}
	}
}
