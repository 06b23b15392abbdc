// Stands in for the MeleeWeaponTrail asset script (a sword trail): it keeps whether it emits and draws nothing.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	bool _emit;

	public bool Emit
	{
		get { return _emit; }
		set { _emit = value; }
	}
}
