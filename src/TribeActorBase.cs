/*
 * Keeps a static registry of tribesmen, which Projectile reads for area damage, plus closest-actor
 * lookups. The plain lookup passes a zero vector where the facing lookup passes a normal.
 * Initialise adds each actor once with a running id, and OnDestroy removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TribeActorBase : ActorBaseProject {

	private static int _nextIdTribesman = 0;
	private int	_idTribesman;

	private static List<TribeActorBase> _tribesman = new List<TribeActorBase>();
	private static List<ActorAndDistance> _targetingList = new List<ActorAndDistance>();

	public static List<TribeActorBase> _pTribesmen { get { return _tribesman;} }
	public int _pIdTribesman { get { return _idTribesman; } }

	public static ActorBaseProject getClosestTribesman(Vector3 origin)
	{
		return ActorAndDistance.getClosestActor<TribeActorBase>(origin, _targetingList, _tribesman, default(Vector3), null);
	}

    public static ActorBaseProject getClosestFacingTribesman(Vector3 origin, Vector3 normal)
    {
        return ActorAndDistance.getClosestActor<TribeActorBase>(origin, _targetingList, _tribesman, normal, null);
    }

    protected override void OnDestroy ()
	{
		base.OnDestroy();
		_tribesman.Remove(this);
	}

	public override void Initialise ()
	{
		base.Initialise ();
		_agent = GetComponent<NavMeshAgent>();

		// The Contains check stops re-initialisation from adding the actor twice or taking a new
		// id.
		if(!_tribesman.Contains(this))
		{
			_tribesman.Add(this);
			_idTribesman = _nextIdTribesman++;
		}
	}
}
