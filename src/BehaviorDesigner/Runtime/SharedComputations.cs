namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// Per-NPC results of the environment analysis: Results[i] is the squared distance to player
	/// slot i.
	/// </summary>
	[System.Serializable]
	public class Computations
	{
		public float[] Results = new float[0];
	}

	[System.Serializable]
	public class SharedComputations : SharedVariable<Computations>
	{
		public SharedComputations()
		{
			mValue = new Computations();
		}
	}
}
