using UnityEngine;

/// <summary>
/// Hub screen between the main menu and the host and join screens. Each button shows its target
/// screen and hides this one, and Escape acts as Back.
/// </summary>
public class GUIMenuStartgameManager : BaseGUIMenuManager 
{
	public override void OnShow()
	{
		gameObject.SetActive(true);
	}

	public override void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void OnClickButtonHost()
	{
		GUIMenuManager.Instance.hostManager.Show();
		Hide();
	}

	public void OnClickButtonJoin()
	{
		GUIMenuManager.Instance.joinManager.Show();
		Hide();
	}

	public void OnClickButtonBack()
	{
		GUIMenuManager.Instance.mainManager.Show();
		Hide();
	}

	public override void OnStart()
	{
	}

	protected override void Update()
	{
		if (Input.GetKeyDown( KeyCode.Escape ))
		{
			OnClickButtonBack();
		}
	}
}
