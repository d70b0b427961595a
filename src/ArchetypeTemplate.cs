/*
 * Holds one NPC archetype's tuning as an editor-created asset: its archetype value, speed,
 * strength, the place types used for main and sub targets, model objects with their paths, and a
 * range of network IDs. Most values are only read after authoring. The model paths and the ID
 * range can be overwritten at run time, and RandomID draws an ID from that range.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Archetype", menuName = "AI/Archetype")]
public class ArchetypeTemplate : ScriptableObject
{
	[Header("Attributes")]
	[SerializeField] private NPCAttributes.Archetype archetype;
	[SerializeField] private float speed;
	[SerializeField] private float strength;
	[Header("Main Targets")]
	[SerializeField] private PlaceOfInterest.PlaceType[] mainTargets;
	[SerializeField] [Header("Sub-targets in cycle")] private PlaceOfInterest.PlaceType[] subTargets;

	[Header("3DModels")]
	[SerializeField] private Object[] models;
	[SerializeField] private string[] modelsPath;

	[Header("NetID")]
	[SerializeField] private int startIndex;
	[SerializeField] private int endIndex;

	public NPCAttributes.Archetype Archetype
	{
		get
		{
			return archetype;
		}
	}

	public float Speed
	{
		get
		{
			return speed;
		}
	}

	public float Strength
	{
		get
		{
			return strength;
		}
	}

	public Object[] Models
	{
		get
		{
			return models;
		}
	}

	public string[] ModelsPath
	{
		get
		{
			return modelsPath;
		}

		set
		{
			modelsPath = value;
		}
	}

	public int StartIndex
	{
		get
		{
			return startIndex;
		}
	}

	public int EndIndex
	{
		get
		{
			return endIndex;
		}
	}

	/// <summary>
	/// Returns the serialized array itself, not a copy, so a caller that edits it changes the
	/// asset's data.
	/// </summary>
	public PlaceOfInterest.PlaceType[] SetMainTargets()
	{
		return mainTargets;
	}

	public PlaceOfInterest.PlaceType[] SetSubTargets()
	{
		return subTargets;
	}

	/// <summary>
	/// Changes the range on the asset instance, so every user of this asset draws IDs from the new
	/// range.
	/// </summary>
	public void SetNetID(int startIndex, int endIndex)
	{
		this.startIndex = startIndex;
		this.endIndex = endIndex;
	}

	/// <summary>
	/// Unity's integer Random.Range excludes the upper bound, so startIndex 10 and endIndex 20
	/// yields 10 to 19; equal bounds return startIndex.
	/// </summary>
	public int RandomID()
	{
		return Random.Range(startIndex, endIndex);
	}
}
