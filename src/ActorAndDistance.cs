using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A target candidate and its squared distance, and the nearest-target search that fills a
/// caller's list of them. The list is shared scratch space, so searches are not re-entrant.
/// </summary>
public class ActorAndDistance
{
	public ActorBaseProject _actor;
	public float _sqrDistance;

	/// <summary>
	/// The nearest active, living, not dying actor other than ignore; with a non-zero facing
	/// normal, only actors in front of origin along it count. Null when none qualifies.
	/// </summary>
	public static ActorBaseProject getClosestActor<T>(Vector3 origin, List<ActorAndDistance> scratch, List<T> actors, Vector3 facingNormal, ActorBaseProject ignore) where T : ActorBaseProject
	{
		bool useFacing = facingNormal.sqrMagnitude > 0f;
		int count = 0;
		ActorAndDistance best = null;
		for (int i = 0; i < actors.Count; i++)
		{
			ActorBaseProject actor = actors[i];
			if (actor == null || actor == ignore || !actor.gameObject.activeInHierarchy || !actor._pIsAlive || actor._pIsDying)
			{
				continue;
			}
			Vector3 offset = actor.transform.position - origin;
			if (useFacing && offset.x * facingNormal.x + offset.y * facingNormal.y + offset.z * facingNormal.z <= 0f)
			{
				continue;
			}
			if (count == scratch.Count)
			{
				scratch.Add(new ActorAndDistance());
			}
			ActorAndDistance entry = scratch[count++];
			entry._actor = actor;
			entry._sqrDistance = offset.sqrMagnitude;
			if (best == null || entry._sqrDistance < best._sqrDistance)
			{
				best = entry;
			}
		}
		return best == null ? null : best._actor;
	}
}
