using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Lists Steam lobbies as one instantiated row per lobby ID and sizes the scroll bar to match. Each
/// row's position in the passed list becomes its lobby index. Load only adds rows, so Clear must
/// run before a reload.
/// </summary>
public class GUIMenuJoin_LobbyScrollList : GUISheetBaseScrollList 
{
	public GameObject elementPrefab;



	public override void Deselect()
	{
		
	}

	[System.Obsolete]
	public override void Load( IScrollData[] infs )
	{
	}

	public void Load(List<CSteamID> lobbies)
	{
		this.isSelected = true;

		int count = lobbies.Count;

		for (int i = 0; i < count; i++)
		{
			// The loop index i is handed to the row, which later passes it to
			// SteamGameManager.SelectLobby, so row order must match the lobby list order.
			GameObject goElement = (GameObject)GameObject.Instantiate (elementPrefab);
			goElement.transform.SetParent( elementGrid.transform );
			goElement.transform.localScale = Vector3.one;

			GUIMenuJoin_LobbyScrollListElement element = goElement.GetComponent<GUIMenuJoin_LobbyScrollListElement>();
			element.SetData(this, lobbies[i], i);
			this.elements.Add(element);

		}

		if (lobbies.Count > 0)
		{
			if (this.scrollBar != null) 
			{
				// The bar is sized from the first row's preferred height. With no rows, a fixed
				// height of 60 is used instead.
				this.scrollBar.Init (this.diameter, this.elements [0].GetComponent<UnityEngine.UI.LayoutElement> ().preferredHeight,
					this.elementGrid.spacing);
			}
		}
		else 
		{
			if (this.scrollBar != null)
			{
				this.scrollBar.Init (this.diameter, 60, this.elementGrid.spacing);
			}
		}
		
		if (this.scrollBar != null) // SCROLLBAR NEMUSI BYT
		{
			this.scrollBar.Actualize (lobbies.Count);
		}
	}

	public override void OnChooseElement()
	{
		
	}

	public override void Select(int _index)
	{
		// The _index argument is ignored. Selection is reset to -1 (nothing chosen) before
		// ChooseElement runs.
		isSelected = true;

		activeElementIndex = -1;

		ChooseElement();
	}

	private void Update ()
	{
		UpdateScroll();
	}

	public void Clear()
	{
		for (int i = 0; i < elements.Count; i++)
		{
			// DestroyImmediate removes rows at once, so a Load in the same frame does not count or
			// show stale rows.
			DestroyImmediate(elements[i].gameObject);
		}
		elements.Clear();

		activeElementIndex = -1;

		ChooseElement();
	}

	public override bool CanPointExit()
	{
		return false;
	}
}
