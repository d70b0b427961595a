using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// Positions that may be missing: a null entry stands for a slot with nothing in it.
	/// </summary>
	[System.Serializable]
	public class SharedVector3Array : SharedVariable<Vector3?[]>
	{
		public SharedVector3Array()
		{
			mValue = new Vector3?[0];
		}
	}
}
