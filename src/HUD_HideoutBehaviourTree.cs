using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD block of the hideout the player stands in: the loadout slider and one icon per behaviour
/// slot. Slots below the optimal count that the loadout unlocks and no behaviour fills are free;
/// those above it are locked. Shown only while the player has a hideout.
/// </summary>
public class HUD_HideoutBehaviourTree : MonoBehaviour
{
	public static HUD_HideoutBehaviourTree Instance;

	/// <summary>
	/// True while the current hideout has a free behaviour slot, as of the last Actualize.
	/// </summary>
	public static bool canChoose;

	public Slider slider;

	public CanvasGroup canvasGroup;

	/// <summary>
	/// Opacity outside decorating and the behaviour window.
	/// </summary>
	public float inactiveOpacity = 0.5f;

	public Image[] behaviourIcons;

	public Sprite spriteFreeSlot;

	public Sprite spriteLockedSlot;

	[HideInInspector]
	public Hideout myHideout;

	public int optimalBehaviourCount;

	public void Load()
	{
		Instance = this;
		slider.minValue = 0f;
		SetHideout(null);
	}

	/// <summary>
	/// Binds the tree to _hideout, or hides it for null.
	/// </summary>
	public void SetHideout(Hideout _hideout)
	{
		myHideout = _hideout;
		base.gameObject.SetActive(myHideout != null);
		Actualize();
		ActualizeOpacity();
	}

	/// <summary>
	/// Redraws slider and slots from the hideout. The optimal count is computed from the loadout
	/// here, because the hideout's stored count is refreshed only after this is called.
	/// </summary>
	public void Actualize()
	{
		if (myHideout == null)
		{
			canChoose = false;
			return;
		}
		optimalBehaviourCount = HideoutBehaviour.ActualizeOptimalBehaviorCount(myHideout);
		canChoose = optimalBehaviourCount > myHideout.hideoutBehaviours.Count;
		slider.maxValue = GameConfiguration.goldenConfig.hideout.maxLoadout;
		slider.value = myHideout.actualLoadout;
		for (int i = 0; i < behaviourIcons.Length; i++)
		{
			if (i < myHideout.hideoutBehaviours.Count)
			{
				float value;
				HideoutBehaviour behaviour = HideoutBehaviour.GetValueAt(myHideout.hideoutBehaviours, i, out value);
				behaviourIcons[i].sprite = (behaviour != null) ? SpriteDatabase.Get_BehaviourTreeIcon(behaviour.category.ToString(), behaviour.parType.ToString()) : spriteFreeSlot;
			}
			else if (i < optimalBehaviourCount)
			{
				behaviourIcons[i].sprite = spriteFreeSlot;
			}
			else
			{
				behaviourIcons[i].sprite = spriteLockedSlot;
			}
		}
	}

	/// <summary>
	/// Full opacity while decorating or while the behaviour window is open, inactiveOpacity
	/// otherwise. Does nothing before Load.
	/// </summary>
	public static void ActualizeOpacity()
	{
		if (Instance == null || Instance.canvasGroup == null)
		{
			return;
		}
		bool isInUse = Character.hideoutMode != Hideout.Mode.Normal || GUIManager.isGUIHideoutBehaviourActive;
		Instance.canvasGroup.alpha = isInUse ? 1f : Instance.inactiveOpacity;
	}
}
