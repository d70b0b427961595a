/*
 * Modal dialog with two modes: a plain message with OK, or a yes/no question whose answer goes to
 * an OnQuestionHandler. Setting isQuestion swaps which buttons are visible. Each answer hides the
 * dialog before calling the handler, so the handler can open a new dialog without it being hidden
 * straight away. That is how DeleteWorld can show its own message from OnYes.
 */
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIMenuDialogManager : BaseGUIMenuManager
{
	private bool _isQuestion;
	public TextMeshProUGUI tmp_DialogText;
	public BaseGUIMenuButton btnOk;
	public BaseGUIMenuButton btnYes;
	public BaseGUIMenuButton btnNo;
	public OnQuestionHandler questionHandler;

	public bool isQuestion
	{
		get
		{
			return _isQuestion;
		}
		set
		{
			// Question mode shows only Yes and No; message mode shows only OK.
			_isQuestion = value;
			if (_isQuestion)
			{
				btnNo.gameObject.SetActive(true);
				btnYes.gameObject.SetActive(true);
				btnOk.gameObject.SetActive(false);
			}
			else
			{
				btnNo.gameObject.SetActive(false);
				btnYes.gameObject.SetActive(false);
				btnOk.gameObject.SetActive(true);
			}
		}
	}

	public void OnClickOk()
	{
		Hide();
	}

	public void OnClickYes()
	{
		Hide();
		if (questionHandler != null)
		{
			questionHandler.OnYes();
		}
	}

	public void OnClickNo()
	{
		Hide();
		if (questionHandler != null)
		{
			questionHandler.OnNo();
		}
	}

	public override void OnShow()
	{
		base.gameObject.SetActive(true);
	}

	public void Show(string v)
	{
		// The text and mode are set after the dialog is activated; the stored questionHandler is
		// left as it is.
		Show();
		tmp_DialogText.text = v;
		isQuestion = false;
	}

	public void Show(string v, OnQuestionHandler hand)
	{
		Show();
		tmp_DialogText.text = v;
		// The handler is kept until the next question replaces it; OnClickYes and OnClickNo skip
		// it if it is null.
		questionHandler = hand;
		isQuestion = true;
	}

	public override void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public override void OnStart()
	{
	}

	protected override void Update()
	{
		// In question mode, Return or keypad Enter answers Yes and Escape answers No. In message
		// mode, any of the three keys closes the dialog.
		bool flag = isQuestion;
		if (flag)
		{
			bool flag2 = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
			if (flag2)
			{
				OnClickYes();
			}
			bool flag3 = Input.GetKeyDown(KeyCode.Escape);
			if (flag3)
			{
				OnClickNo();
			}
		}
		else
		{
			bool flag4 = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape);
			if (flag4)
			{
				OnClickOk();
			}
		}
	}

	public interface OnQuestionHandler
	{
		void OnYes();

		void OnNo();
	}
}
