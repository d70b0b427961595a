/*
 * Shows help lines for the current interactable. Set fills the text fields from the interactable's
 * help strings and clears the rest, then moves and rotates this object onto the canvas text. It
 * keeps the object active only while an interactable is set, and RotateText reapplies the
 * rotation.
 */
using UnityEngine;
using TMPro;

public class InteractoHelp : MonoBehaviour {

	[HideInInspector]
	public InteractoCanvas activeInteractoCanvas;
    public TMPro.TextMeshPro[] texts;
	int countHps;

	public bool isHelpShowed;
	private string[] hps = new string[3];

	public InteractoHelp()
	{
	}

	public void Set(BaseInteracto _inter)
	{
		if (_inter == null)
		{
			isHelpShowed = false;
			activeInteractoCanvas = null;
		}
		else
		{
			activeInteractoCanvas = _inter.myCanvas;
			isHelpShowed = true;
			// countHps tells how many entries of hps are valid; the fields past it are cleared so
			// text from a previous interactable does not stay visible.
			_inter.GetHelpString (ref hps, out countHps);
			for (int i = 0; i < texts.Length; i++) 
			{
				if (i < countHps) 
				{
					texts[i].text = hps [i];
				} 
				else 
				{
                    texts[i].text = string.Empty;
				}
			}
			if(activeInteractoCanvas != null)
			{
				this.transform.position = activeInteractoCanvas.m_textMeshPro.transform.position;
				RotateText ();
     		}
		}

		this.gameObject.SetActive(isHelpShowed);
	}

	public void RotateText()
	{
		if(activeInteractoCanvas == null)
		{
			return;
		}

		this.transform.rotation = activeInteractoCanvas.m_textMeshPro.transform.rotation;

	}

	public void Init()
	{
	}
}
