/*
 * Runs the HUD quick slots: one weapon slot, two usable slots, and a consumable slot that cycles
 * through five consumable entries. MyUpdate must be called each frame by its owner. On keyboard it
 * maps four buttons and a rotate axis. On gamepad it reads two axes as buttons, with flags so each
 * press acts once. OnAwake sets up the slots and subscribes to input-device changes, which
 * OnDestroy removes.
 */
using UnityEngine;
using UnityEngine.UI;
using TeamUtility.IO;

public class HUDQuickSlotManager : MonoBehaviour {
	
	public bool isActive;
	
	/// <summary>
	/// Index from 0 to 4 into Character.Instance.quickSlot_Consumable.
	/// </summary>
	public int quickSlotConsumable_SelectedID;
	public HUDQuickSlot hudQuickSlot_Weapon;
	public HUDQuickSlot hudQuickSlot_Usable1;
	public HUDQuickSlot hudQuickSlot_Usable2;
	public HUDQuickSlot hudQuickSlot_Conusmable;
	
	public Image imgQS_Weapon;
	public Image imgQS_Usable1;
	public Image imgQS_Usable2;
	public Image imgQS_Consumable;
	
	
	/// <summary>
	/// Press flags: set when an axis passes MovingSensitivity and cleared when it returns inside,
	/// so holding an axis acts only once.
	/// </summary>
	public bool xboxAlreadyButtonX;
	public bool xboxAlreadyButtonY;
	/// <summary>
	/// Seconds the consumable direction has been held, used to tell a tap from a hold on release.
	/// </summary>
	public float howLongConsumablePressed;
	public bool xboxAlreadyButtonConsumable;


	public void SetActive(bool _activ)
	{
		isActive = _activ;
		
		this.gameObject.SetActive(isActive);

		if (isActive )
		{
			// If the selected consumable entry has no slot, moves forward to the next filled one.
			if (Character.Instance.quickSlot_Consumable[GUIManager.Instance.hudQuickSlotManager.quickSlotConsumable_SelectedID].mySlot == null)
			{
				FindNextConsumable(+1);
			}
		}
	}


	public void OnAwake()
	{
		hudQuickSlot_Weapon.Init();
		hudQuickSlot_Usable1.Init();
		hudQuickSlot_Usable2.Init();
		hudQuickSlot_Conusmable.Init();

		if (MainManager.config.quickSlotShow == true)
		{
			GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Weapon.gameObject.SetActive (true);
			GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Usable1.gameObject.SetActive (true);
			GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Usable2.gameObject.SetActive (true);
		}
		else
		{
			GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Weapon.gameObject.SetActive (false);
			GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Usable1.gameObject.SetActive (false);
			GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Usable2.gameObject.SetActive (false);
		}

		InputAdapter.Instance.InputDeviceChanged += Instance_InputDeviceChanged;

		// Called once right away so the sprites match the current device.
		Instance_InputDeviceChanged (InputAdapter.inputDevice);
	}

	private void Instance_InputDeviceChanged (TeamUtility.IO.InputDevice obj)
	{
		if (obj == TeamUtility.IO.InputDevice.Joystick)
		{
			imgQS_Weapon.sprite = SpriteDatabase.Instance.spriteQuickSlot_Xbox_WeaponIcon;
			imgQS_Usable1.sprite = SpriteDatabase.Instance.spriteQuickSlot_Xbox_Usable1Icon;
			imgQS_Usable2.sprite = SpriteDatabase.Instance.spriteQuickSlot_Xbox_Usable2Icon;
			imgQS_Consumable.sprite = SpriteDatabase.Instance.spriteQuickSlot_Xbox_ConsumableIcon;
		}
		else
		{	
			imgQS_Weapon.sprite = SpriteDatabase.Instance.spriteQuickSlot_PC_WeaponIcon;
			imgQS_Usable1.sprite = SpriteDatabase.Instance.spriteQuickSlot_PC_Usable1Icon;
			imgQS_Usable2.sprite = SpriteDatabase.Instance.spriteQuickSlot_PC_Usable2Icon;
			imgQS_Consumable.sprite = SpriteDatabase.Instance.spriteQuickSlot_PC_ConsumableIcon;
		}
	}

	private void OnDestroy()
	{
		if (InputAdapter.Instance != null)
		{
			InputAdapter.Instance.InputDeviceChanged -= Instance_InputDeviceChanged;
		}
	}

	public void MyUpdate()
	{
		if (InputAdapter.inputDevice == TeamUtility.IO.InputDevice.KeyboardAndMouse)
		{
			if (KeyManager.GetButtonDown("QuickSlot1"))
			{
				hudQuickSlot_Weapon.WantInteractWithSlotA();
				Character.Instance.quickSlot_Weapon.Use();
				
			}
			
			if (KeyManager.GetButtonDown("QuickSlot2"))
			{
				hudQuickSlot_Usable1.WantInteractWithSlotA();
				Character.Instance.quickSlot_Usable1.Use();
			}
			
			if (KeyManager.GetButtonDown("QuickSlot3"))
			{
				hudQuickSlot_Usable2.WantInteractWithSlotA();
				Character.Instance.quickSlot_Usable2.Use();
			}

			if (KeyManager.GetButtonDown("QuickSlot4"))
			{
				hudQuickSlot_Conusmable.WantInteractWithSlotA();
				Character.Instance.quickSlot_Consumable[quickSlotConsumable_SelectedID].Use();
			}

			float value = KeyManager.GetAxis("DecorateRotate");
			if (Mathf.Abs (value) >= 1)
			{
				int sign = 0;
				if (value > 0)
				{
					sign = +1;
				}
				else
				{
					sign = -1;
				}
				
				FindNextConsumable(sign);
			}
		}
		else
		{
			float valueQS1 = KeyManager.GetAxis("QuickSlot1");
			float valueQS2 = KeyManager.GetAxis("QuickSlot2");

			// Release of QuickSlot1: a consumable press shorter than 0.5 s cycles to the next
			// consumable, and a longer one uses it. Returning skips reading a new press this
			// frame.
			if (Mathf.Abs (valueQS1) < GUIManager.MovingSensitivity)
			{
				if (xboxAlreadyButtonConsumable)
				{
					if (howLongConsumablePressed < 0.5f)
					{
						FindNextConsumable(+1);
					}
					else
					{
						hudQuickSlot_Conusmable.WantInteractWithSlotA();
						Character.Instance.quickSlot_Consumable[quickSlotConsumable_SelectedID].Use();
					}

					xboxAlreadyButtonConsumable = false;
					return;
				}
				if (xboxAlreadyButtonY)
				{
					xboxAlreadyButtonY = false;
					return;
				}
			}
			
			if (Mathf.Abs(valueQS2) < GUIManager.MovingSensitivity)
			{
				if (xboxAlreadyButtonX)
				{
					xboxAlreadyButtonX = false;
					return;
				}
			}

			// New QuickSlot1 press: positive uses the weapon at once, while negative starts timing
			// the consumable hold, whose action is decided on release.
			if (!xboxAlreadyButtonY && !xboxAlreadyButtonConsumable)
			{
				if (valueQS1 > GUIManager.MovingSensitivity)
				{
					hudQuickSlot_Weapon.WantInteractWithSlotA();
					Character.Instance.quickSlot_Weapon.Use();
					xboxAlreadyButtonY = true;
					return;
				}
				else if (valueQS1 < -GUIManager.MovingSensitivity)
				{
					xboxAlreadyButtonConsumable = true;
					howLongConsumablePressed = 0;
				}

			}
			
			if (xboxAlreadyButtonConsumable)
			{
				if (valueQS1 < -GUIManager.MovingSensitivity)
				{
					howLongConsumablePressed += Time.deltaTime;
					return;
				}
			}
			
			// QuickSlot2 negative uses usable 1 and positive uses usable 2, once per press through
			// xboxAlreadyButtonX.
			if (!xboxAlreadyButtonX && valueQS2 < -GUIManager.MovingSensitivity)
			{
				hudQuickSlot_Usable1.WantInteractWithSlotA();
				Character.Instance.quickSlot_Usable1.Use();
				xboxAlreadyButtonX = true;
				return;
			}
			
			if (!xboxAlreadyButtonX && valueQS2 > GUIManager.MovingSensitivity)
			{
				hudQuickSlot_Usable2.WantInteractWithSlotA();
				Character.Instance.quickSlot_Usable2.Use();
				xboxAlreadyButtonX = true;
				return;
			}

		}
	}
	
	/// <summary>
	/// For Usable, qsID 0 or 1 picks the slot. A consumable change updates the HUD only if it is
	/// the selected entry.
	/// </summary>
	public void ActualizeQuickSlot(QuickSlot.Type qsType, int qsID)
	{
		switch (qsType)
		{
		case QuickSlot.Type.Consumable:
			if (qsID == quickSlotConsumable_SelectedID)
			{
				hudQuickSlot_Conusmable.item = Character.Instance.quickSlot_Consumable[quickSlotConsumable_SelectedID].item;
			}
			break;
			
		case QuickSlot.Type.Usable:
			if (qsID == 0)
			{
				hudQuickSlot_Usable1.item = Character.Instance.quickSlot_Usable1.item;
			}
			else if (qsID == 1)
			{
				hudQuickSlot_Usable2.item = Character.Instance.quickSlot_Usable2.item;
			}
			break;
			
		case QuickSlot.Type.Weapon:
			hudQuickSlot_Weapon.item = Character.Instance.quickSlot_Weapon.item;
			break;
			
		case QuickSlot.Type.NOTHING:
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// Steps up to four times in direction sign, wrapping within 0 to 4, and stops at the first
	/// entry with a slot. If none is found, the id stays at the fourth step; from 0 with +1 it
	/// tries 1, 2, 3 and 4 and ends at 4.
	/// </summary>
	public void FindNextConsumable(int sign)
	{
		for (int i = 1; i < 5; i++)
		{
			if (quickSlotConsumable_SelectedID + sign < 0)
			{
				quickSlotConsumable_SelectedID = 4;
			}
			else if (quickSlotConsumable_SelectedID + sign >= 5)
			{
				quickSlotConsumable_SelectedID = 0;
			}
			else
			{
				quickSlotConsumable_SelectedID = quickSlotConsumable_SelectedID + sign;
			}

			if (Character.Instance.quickSlot_Consumable[quickSlotConsumable_SelectedID].mySlot != null )
			{
				ActualizeQuickSlot(QuickSlot.Type.Consumable, quickSlotConsumable_SelectedID);
				break;
			}
		}
	}
}
