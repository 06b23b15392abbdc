// Stands in for the UnityEngine inspector attributes HideInInspector and SerializeField (markers
// only: nothing here shows an inspector).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
