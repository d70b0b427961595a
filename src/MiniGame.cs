/*
 * Timing minigame in which a pointer sweeps across a strip of 41 bars and the player stops it on
 * one bar. startMiniGame fills the strip through MiniGameFieldGenerator and clears isInit. After
 * layout, the next Update measures the strip's world edges and starts PohybUkazatele. stopMiniGame
 * turns the pointer's bar index into a Result, and GameIsDone then plays a sound, waits, reports
 * to the listener and hides the game. LastActiveMinigame points at the running game from start
 * until it finishes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Game.Audio;

public class MiniGame : MonoBehaviour
{
    public MiniGame.GameType gameType;

    public static MiniGame LastActiveMinigame;
	public PohybUkazatele pointer;
	public MiniGameFieldGenerator field;
	public int difficulty;
	public TextMeshProUGUI txtMinigameText;
	private MiniGame.OnMiniGameResultListener onMiniGameResultListener;
	
    #region Implicit fields

    /// <summary>
    /// Strip length; the pointer's bar maths uses the same count.
    /// </summary>
    public const int COUNTBARS = 41;
	bool isInit;
	public enum GameType
    {
        begging,
        normalTrading,
        normal,
        handling,
        stealing,
        nothing,
        bufeting,
        crafting

    }

    #endregion

    public interface OnMiniGameResultListener
	{
		void onMiniGameResult(MiniGame.Result result);
	}

	public MiniGame.Result doneResult;
	public TextMeshProUGUI resultText;
	public RectTransform fieldRectTransform;
	public int pointerDifficulty;
	private void Update()
	{
		if (!this.isInit)
		{
			// The RectTransform width is zero until layout has run, so measuring waits for a later
			// frame. The edges are the field centre plus or minus half the width in world units;
			// for example, centre 500, width 410 and scale 1 give 295 and 705.
			if (fieldRectTransform.rect.width != 0f)
			{
				float leftx = this.field.transform.position.x - fieldRectTransform.rect.width / 2 * transform.lossyScale.x;
				float rightx = this.field.transform.position.x + fieldRectTransform.rect.width / 2 * transform.lossyScale.x;
				this.pointer.startMoving(pointerDifficulty, leftx, rightx);
				this.isInit = true;
			}
		}
		else
		{
            if (gameType != GameType.nothing)
            {
                if (this.pointer.isInMove)
                {
                    if(KeyManager.GetButtonDown("GUIConversationStopMinigame"))
                    {
                        this.stopMiniGame();
                    }
                    // Cancel ends with BACK when the forced GUI is open. While crafting it pauses
                    // the pointer and asks for confirmation. Otherwise it ends with neutral.
                    if (KeyManager.GetButtonDown("GUIConversationCancel"))
                    {
                        if(GUIManager.isGUIForcemActive)
                        {
                            this.stopMiniGame(MiniGame.Result.BACK);
                        }
                        else if(this.gameType == MiniGame.GameType.crafting)
                        {
                            this.pointer.isInMove = false;
                            GUIManager.CreateGUIDialogYesNo(StringsManager.Get("GUIDialog_AreYouSureToCancelCrafting"), new GUISheetCrafting.DialogYesNoCraftingEscape());
                        }
                        else
                        {
                            this.stopMiniGame(Result.neutral);  
                        }
                    }
                }
            }
            this.pointer.MyUpdate();
		}
	}
	public IEnumerator GameIsDone(float secs)
	{
		// BACK and Null play no sound. The failure sound is skipped while
		// NetSyncManagerLocker.myRubbin is set.
		switch (doneResult)
		{
			case Result.bad:
			case Result.neutral:
				if (NetSyncManagerLocker.myRubbin == null)
					AudioEffects.instance.PlayUISound(Audio.StringToHash("fMinigame"));
				break;
			case Result.good:
			case Result.excellent:
				AudioEffects.instance.PlayUISound(Audio.StringToHash("sMinigame"));
				break;
		}
		yield return new WaitForSeconds(secs);
		if (onMiniGameResultListener != null)
		{
			this.onMiniGameResultListener.onMiniGameResult(doneResult);
		}
		// Cleared before Hide so nothing treats the finished game as active.
		LastActiveMinigame = null;
		Hide();
        GUIManager.CheckCursor();
        yield break;
	}
	public void Hide()
	{
        gameType = GameType.nothing;
        this.gameObject.SetActive(false);
        
        
    }
    /// <summary>
    /// fieldDifficulty is the number of excellent bars, and _pointerDifficulty picks the good-bar
    /// mask. Clearing isInit makes the next Update measure the strip again and restart the pointer
    /// from the field centre.
    /// </summary>
    public void startMiniGame(int fieldDifficulty, int _pointerDifficulty, MiniGame.OnMiniGameResultListener _onMiniGameResultListener, string description, GameType _gameType, bool wantNeutral = false)
	{
		this.gameObject.SetActive(true);
        gameType = _gameType; LastActiveMinigame = this;
		this.pointerDifficulty = _pointerDifficulty;
		this.pointer.minigameDiff = this.pointerDifficulty;
		this.transform.localScale = Vector3.one;
		this.onMiniGameResultListener = _onMiniGameResultListener;
		this.field.GenerateField(fieldDifficulty, this.pointerDifficulty, wantNeutral);
		this.resultText.text = string.Empty;
		this.txtMinigameText.gameObject.SetActive(true);
		this.txtMinigameText.text = description;
		this.isInit = false;
	}
	/// <summary>
	/// With no result given, the pointer's bar decides the outcome, which stays on screen for half
	/// a second. A given result ends the game at once. Calls while the pointer is stopped do
	/// nothing, so a second press cannot start another coroutine.
	/// </summary>
	public void stopMiniGame(MiniGame.Result resul = MiniGame.Result.Null)
	{
		if (this.pointer.isInMove)
		{
			if (resul == MiniGame.Result.Null)
			{
				int pointerPosition = this.pointer.getPointerPosition();
				MiniGame.Result doneResult;
				// getPointerPosition has already stopped the pointer, so if the lookup throws, the
				// game stays stopped with no result.
				try { doneResult = this.field.getFieldAtPosition(pointerPosition); }
                catch { return; }

                this.doneResult = doneResult;
				this.resultText.text = StringsManager.Get("GUIConversation_Minigame_result" + this.doneResult.ToString());
				this.resultText.gameObject.SetActive(true);
				this.field.HideOtherField(pointerPosition);
				base.StartCoroutine(this.GameIsDone(0.5f));
			}
			else
			{
				this.pointer.isInMove = false;
				this.doneResult = resul;
				base.StartCoroutine(this.GameIsDone(0f));
			}
		}
	}
    public enum Result
    {
        Null,
        bad,
        neutral,
        good,
        excellent,
        BACK
    }
}
public class MiniGameFieldGenerator : MonoBehaviour
{
	/// <summary>
	/// Init replaces this array with the bar Images under bars, in hierarchy order, and there must
	/// be at least COUNTBARS of them.
	/// </summary>
	public Image[] createdBars = new Image[MiniGame.COUNTBARS]; 
	public GameObject bars;
	public Sprite failureBar;
	public Sprite successBar;
	public Sprite premiumBar;
    public Sprite neutralBar;
    /// <summary>
    /// Keyed by pointer difficulty 1 to 10. The first number is the length of the good run, and the
    /// rest are offsets inside the run left as gaps. Difficulty 5 gives a run of 9 with gaps at 1
    /// and 5, so 7 good bars. At difficulty 10, offset 2 lies outside a run of 2, so both bars are
    /// good.
    /// </summary>
    public Dictionary<int, List<int>> greenMasks = new Dictionary<int, List<int>>
	{
		{
			10,
			new List<int>
			{
				2
			}
		},
		{
			9,
			new List<int>
			{
				4,
				1
			}
		},
		{
			8,
			new List<int>
			{
				5,
				2
			}
		},
		{
			7,
			new List<int>
			{
				6,
				2
			}
		},
		{
			6,
			new List<int>
			{
				7,
				3
			}
		},
		{
			5,
			new List<int>
			{
				9,
				1,
				5
			}
		},
		{
			4,
			new List<int>
			{
				10,
				2,
				6
			}
		},
		{
			3,
			new List<int>
			{
				11,
				3,
				7
			}
		},
		{
			2,
			new List<int>
			{
				11,
				7
			}
		},
		{
			1,
			new List<int>
			{
				11
			}
		}
	};
	private MiniGame.Result[] miniGameField;
	public bool isInit = false;
	public void Init()
	{
		this.createdBars = this.bars.GetComponentsInChildren<Image>(true);
		this.isInit = true;
	}
	public void GenerateField(int countBlue,
	    int difficulty, 
	    bool wantNeutral
	    )
	{
		if (!this.isInit)
		{
			this.Init();
		}
		difficulty = Mathf.Clamp(difficulty, 1, 10);
		this.miniGameField = new MiniGame.Result[MiniGame.COUNTBARS];
		List<int> usedBars = new List<int>();
		// Integer Random.Range excludes its maximum, so the excellent run of countBlue bars always
		// fits inside the strip.
		int blueStart = UnityEngine.Random.Range(0, MiniGame.COUNTBARS - countBlue);
		for (int i = 0; i < countBlue; i++)
		{
			usedBars.Add(blueStart + i);
			this.miniGameField[blueStart + i] = MiniGame.Result.excellent;
		}
		List<int> greenMask = this.greenMasks[difficulty];
		int greenLength = greenMask[0];
		List<int> greenGaps = new List<int>();
		for (int j = 1; j < greenMask.Count; j++)
		{
			greenGaps.Add(greenMask[j]);
		}
		int greenStart = UnityEngine.Random.Range(0, MiniGame.COUNTBARS - greenLength);
		// Rerolls while the good run overlaps the excellent run.
		while(true)
		{
			// Half-open overlap test between the excellent run and the good run.
			if(blueStart < greenStart + greenLength && greenStart < blueStart + countBlue)
			{
				greenStart = UnityEngine.Random.Range(0, MiniGame.COUNTBARS - greenLength);
			}
			else
			{
				break;
			}
		}
		for (int k = 0; k < greenLength; k++)
		{
			// Gap offsets are not marked as used, so later steps fill them as bad or neutral like
			// any free bar.
			if (!greenGaps.Contains(k))
			{
				usedBars.Add(greenStart + k);
                this.miniGameField[greenStart + k] = MiniGame.Result.good;
                
			}
		}
		// Example: 3 excellent and 7 good bars leave 31. With wantNeutral, 15 are set aside as
		// neutral and 16 go to bad.
		int remainingCount = MiniGame.COUNTBARS - usedBars.Count;
		int neutralCount = wantNeutral == true ?  remainingCount / 2 : 0;
        int badCount = remainingCount - neutralCount;
        int leftIndex = blueStart; int rightIndex = blueStart + countBlue;
		int placedBad = 0;
		// Each pass takes the nearest free bar on each side of the excellent run, starting at its
		// edges, so bad bars spread outward from it. leftIndex and rightIndex record where each
		// side stopped.
		while (placedBad < badCount)
		{
			for (int left = leftIndex; left >= 0; left--)
			{
				if (!usedBars.Contains(left))
				{
					leftIndex = left;
					this.miniGameField[left] = MiniGame.Result.bad;
					placedBad++;
					usedBars.Add(left);
					break;
				}
			}
			for (int right = rightIndex; right < MiniGame.COUNTBARS; right++)
			{
				if (!usedBars.Contains(right))
				{
					rightIndex = right;
					this.miniGameField[right] =  MiniGame.Result.bad;
					placedBad++;
					usedBars.Add(right);
					break;
				}
			}
		}
		for (int l = 0; l < MiniGame.COUNTBARS; l++)
		{
			if (!usedBars.Contains(l))
			{
				this.miniGameField[l] = MiniGame.Result.neutral;
			}
		}
		// Every bar is shown again and given its sprite, which also restores a strip that
		// HideOtherField had flattened.
		for (int m = 0; m < MiniGame.COUNTBARS; m++)
		{
			this.createdBars[m].gameObject.SetActive(true);
			this.createdBars[m].sprite = this.GetBarSprite(this.miniGameField[m]);
		}
	}
	public void HideOtherField(int index)
	{
		for (int i = 0; i < MiniGame.COUNTBARS; i++)
		{
			if (index != i)
			{
				// Every bar except the chosen one is redrawn as neutral, so only the hit bar keeps
				// its colour.
				this.createdBars[i].sprite = this.GetBarSprite(MiniGame.Result.neutral);
			}
		}
	}
	/// <summary>
	/// Builds a strip from explicit per-result counts instead of masks. It places the excellent run
	/// first, then good segments of 3 bars (integer Random.Range(3, 3) returns 3), rerolling spots
	/// that are taken or too close to the excellent run. Bad bars then spread outward from the
	/// excellent run, and any bar still Null becomes neutral.
	/// </summary>
	private MiniGame.Result[] GenerateBarsOrder(Dictionary<MiniGame.Result, int> diff)
	{
		MiniGame.Result[] order = new MiniGame.Result[MiniGame.COUNTBARS];
        
		List<int> usedBars = new List<int>();
		int excellentStart = UnityEngine.Random.Range(0, MiniGame.COUNTBARS - diff[MiniGame.Result.excellent]); 
		for (int i = 0; i < diff[MiniGame.Result.excellent]; i++)
		{
			usedBars.Add(excellentStart + i);
			order[excellentStart + i] = MiniGame.Result.excellent;
		}
		int placedGood = 0;

		while (true)
		{
			if (diff[MiniGame.Result.good] - placedGood == 0)
			{
				break;
			}
			int segmentLength = UnityEngine.Random.Range(3, 3);

            
            // If the remainder after this segment would be negative or at most 2, the segment
            // takes every remaining good bar, so no leftover shorter than 3 is placed on its own.
            // For example, 7 good bars give segments of 3 and then 4.
            if (diff[MiniGame.Result.good] - (placedGood + segmentLength) <0)
            {
                segmentLength = diff[MiniGame.Result.good] - placedGood;
            }
            else if(diff[MiniGame.Result.good] - (placedGood + segmentLength) <= 2)
			{
				 segmentLength = diff[MiniGame.Result.good] - placedGood ; 
			}

            while (true)
            {
                int segmentStart = UnityEngine.Random.Range(0, MiniGame.COUNTBARS - segmentLength);
                if(segmentStart + segmentLength <= excellentStart)
                {
                    if (excellentStart - segmentStart - segmentLength < 3)
                    {
                        continue;
                    }
                }
                else if(segmentStart > excellentStart + diff[MiniGame.Result.excellent])
                {
                    if (segmentStart - (excellentStart + diff[MiniGame.Result.excellent]) < 3)
                    {
                        continue;
                    }
                }
                bool isFree = true;
				for (int j = 0; j < segmentLength; j++)
				{
					if (usedBars.Contains(segmentStart + j))
					{
						isFree = false;
					}
				}
				if (!isFree)
				{
					continue;
				}
				for (int k = 0; k < segmentLength; k++)
				{
					usedBars.Add(segmentStart + k);
					order[segmentStart + k] = MiniGame.Result.good;
					placedGood++;
				}
				break;
			}
		}
		int leftIndex = excellentStart;
		int rightIndex = excellentStart + diff[MiniGame.Result.excellent];
		int placedBad = 0;
		while (placedBad < diff[MiniGame.Result.bad])
		{
			for (int l = leftIndex; l >= 0; l--)
			{
				if (!usedBars.Contains(l))
				{
					leftIndex = l;
					order[l] = MiniGame.Result.bad;
					placedBad++;
					usedBars.Add(l);
					break;
				}
			}
			for (int m = rightIndex; m < MiniGame.COUNTBARS; m++)
			{
				if (!usedBars.Contains(m))
				{
					rightIndex = m;
					order[m] = MiniGame.Result.bad;
					placedBad++;
					usedBars.Add(m);
					break;
				}
			}
		}
		for (int n = 0; n < MiniGame.COUNTBARS; n++)
		{
			if (order[n] == MiniGame.Result.Null)
			{
				order[n] = MiniGame.Result.neutral;
			}
		}
		return order;
	}
	private Sprite GetBarSprite(MiniGame.Result typeBar)
	{
		switch (typeBar)
		{
			case MiniGame.Result.bad:
				return this.failureBar;
			case MiniGame.Result.neutral:
                return this.neutralBar;	
			case MiniGame.Result.good:
				return this.successBar;
			default:
				return this.premiumBar;
		}
	}
	public MiniGame.Result getFieldAtPosition(int position)
	{
		return this.miniGameField[position];
	}
}
public class PohybUkazatele : MonoBehaviour
{
	private PohybUkazatele.Direction direction;
	[SerializeField]
	private Transform field;
	public bool isInMove;
	private float leftX;
	private float rightX;
	public int minigameDiff;
	private float widthBar;
    public float  currentStepSize = 100;
    public void MyUpdate()
    {
        if (this.isInMove)
        {
            if (this.direction == PohybUkazatele.Direction.Left)
            {
                // Speed is scaled by the pointer's world scale and the frame time, and the clamp
                // keeps the pointer between the edges.
                base.transform.position = new Vector3(Mathf.Clamp(base.transform.position.x - this.currentStepSize * transform.transform.lossyScale.x * Time.deltaTime, this.leftX, this.rightX), base.transform.position.y, base.transform.position.z);
                // The left edge is compared after rounding, so the pointer turns within half a
                // unit of it. On the right, the clamp sets x to rightX exactly, so the plain
                // comparison turns it.
                if (Mathf.Round(base.transform.position.x) <= Mathf.Round(this.leftX))
                {
                    this.direction = PohybUkazatele.Direction.Right;
                }
            }
            else if (this.direction == PohybUkazatele.Direction.Right)
            {
                base.transform.position = new Vector3(Mathf.Clamp(base.transform.position.x + this.currentStepSize* transform.transform.lossyScale.x * Time.deltaTime, this.leftX, this.rightX), base.transform.position.y, base.transform.position.z);
                if (base.transform.position.x >= this.rightX)
                {
                    this.direction = PohybUkazatele.Direction.Left;
                }
            }
        }
    }

    public void startMoving(int difficulty, float leftx, float rightx)
	{

        currentStepSize = GameConfiguration.goldenConfig.miniGame_Speed;
        this.minigameDiff = difficulty;
        this.direction = PohybUkazatele.Direction.Left;
        this.leftX = leftx;
		this.rightX = rightx;
		// Bar width in world units; a strip 410 wide gives 10 per bar.
		this.widthBar = Mathf.Abs(this.rightX - this.leftX) / 41f;
		this.isInMove = true;
        transform.position = new Vector3(field.position.x, field.position.y);
	}
	public void Init()
	{
	}
	public int getPointerPosition()
	{
		this.isInMove = false;
		// Stops the pointer, maps its x to a bar index and snaps it to that bar's centre. With
		// leftX 0 and width 10, x 123 gives bar 12 and snaps to 125. An x at rightX would give 41,
		// which the clamp cuts to 40.
		int barIndex = Mathf.Clamp((int)((base.transform.position.x - this.leftX) / this.widthBar), 0, 40);
		float x = this.leftX + this.widthBar * (float)barIndex + this.widthBar / 2f;
		base.transform.position = new Vector3(x, base.transform.position.y, base.transform.position.z);
		return barIndex;
	}
	private enum Direction
	{
		Left,
		Right
	}
}
