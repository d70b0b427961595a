/*
 * Drives the conversation screen. StartConversation sets up the NPC's name, patience, head picture
 * and reputation panel, then slides the whole panel from its closed y to its open y. ShowReaction
 * and ShowGame then swap between the reaction text with its option list and the minigame or
 * opportunity panels, sliding the option mask in from rightSite or back out to it. Minigame
 * results come back through the nested listeners, which credit a skill and then hand the result to
 * the active conversation. Every slide is a coroutine that starts itself again each frame, and all
 * four share isInAnimation, so a slide requested while another runs is ignored.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class GUIConversationManager : BaseGUIManager
{
    /// <summary>
    /// When false, ActualizeReputationSlider returns at once; StartConversation sets it true for
    /// any character whose CharType is not NPC.
    /// </summary>
    public bool isReputationActive = false;

    public Animator myAnimation;
    public GameObject goHeadBackground;
    public Image imgHead;
    public TextMeshProUGUI txtBTAnimation;      // Animacni text zobrazujici negatibvni nebo pozitivni kladnou trpelivost

    /// <summary>
    /// Jmeno herniho objektu s ktreym se bavi
    /// </summary>
    public TextMeshProUGUI NPCNameTxt;
    /// <summary>
    /// Hodnota kolik zbyva trpelivosti
    /// </summary>
    public TextMeshProUGUI BTValueTxt;

    /// <summary>
    /// Slider zobrazujci kolik zbyva trpelivosti
    /// </summary>
    public Slider btSlider;

    /// <summary>
    /// Manager zobrazujici reakce
    /// </summary>
    public GUIConversationReactionManager reactionManager;
    public MiniGame minigameManager;
    public GUIConversationOpportunityManager opportunityManager;

    public ITalkable npc;

    /// <summary>
    /// Aktualni Konverzace
    /// </summary>
    public ConversationActive activeConversation;

    [Header("Reputation")]
    public Animator reputation_Animator;
    public Image reputation1_Slider;
    public Image reputation1_Star;
    public TextMeshProUGUI reputation1_tmp;

    public Image reputation2_Slider;
    public Image reputation2_Star;
    public TextMeshProUGUI reputation2_tmp;

    public Image reputation3_Slider;
    public Image reputation3_Star;
    public TextMeshProUGUI reputation3_tmp;

    public GameObject objForReputation;

    public Image imgBackgroundActiveSlider;

    [Header("HelpPosition")]
    public HelpPosition helpPosition;

    [Header("ConversationAnimations")]
    public GameObject objectOfWholeConversation;
    /// <summary>
    /// Speed of the open and close slide in units per second, set by InitAnimations to six times
    /// the distance between the two marker transforms.
    /// </summary>
    private float convStepSize = 0;
    /// <summary>
    /// Working copy of the panel position; the coroutines move this copy and write it to the
    /// transform each frame, so any other change to the panel's position is overwritten while a
    /// slide runs.
    /// </summary>
    Vector3 convActualPosition;
    public Transform openConvTransform;
    public Transform closeConvTransform;
    /// <summary>
    /// Cached y of openConvTransform and closeConvTransform; the slide code assumes the open y lies
    /// above the closed y, since opening only ever adds to y.
    /// </summary>
    private float convOpenY;
    private float convCloseY;
    private float convX;

    [Header("Animations")]
	public Transform rightSite;    // Na prave strane managewru animaci konverzace
	public Transform leftSite;     // Na leve strane managewru animaci konverzace
	public float rightSiteX;
	public float leftSiteX;
	public float leftSiteY;
	/// <summary>
	/// Speed of the option slide, six times the distance between rightSite and leftSite.
	/// </summary>
	float stepSize = 0;		
	/// <summary>
	/// Shared lock for all four slides; GUIConversationReactionManager also reads it before pinning
	/// the option mask.
	/// </summary>
	public bool isInAnimation = false;
	Vector3 actualPosition;		// aktualni pozice kouli

    void Update()
    {
        BaseUpdate();
    }

    /// <summary>
    /// Splits reputation over three consecutive bars: bar 1 covers 0 to need1, bar 2 the next
    /// need2, bar 3 the next need3, and a star fills only when its bar is full. Image fillAmount is
    /// clamped to 0–1, so with need1=10, need2=20, need3=30 and reputation 15 the bars read 1, 0.25
    /// and 0, and only the first star shows.
    /// </summary>
    public void ActualizeReputationSlider(int changeValue)
    {
        if (!isReputationActive)
        {
            return;
        }

        float reputation = Character.GetReputation(activeConversation);

        reputation1_Slider.fillAmount = reputation / GameConfiguration.goldenConfig.conversation.reputationNeedStar1;
        reputation1_Star.fillAmount = reputation1_Slider.fillAmount == 1 ? 1 : 0; 

        reputation2_Slider.fillAmount = (reputation - GameConfiguration.goldenConfig.conversation.reputationNeedStar1) / GameConfiguration.goldenConfig.conversation.reputationNeedStar2;
        reputation2_Star.fillAmount = reputation2_Slider.fillAmount == 1 ? 1 : 0; 

        reputation3_Slider.fillAmount = (reputation - (GameConfiguration.goldenConfig.conversation.reputationNeedStar1 + GameConfiguration.goldenConfig.conversation.reputationNeedStar2)) / GameConfiguration.goldenConfig.conversation.reputationNeedStar3;
        reputation3_Star.fillAmount = reputation3_Slider.fillAmount == 1 ? 1 : 0;

        // A non-zero change is shown as green +n or red -n on the first bar whose star is still
        // empty, with that bar's animator trigger; with all three stars full no label is written,
        // and zero clears all three labels.
        if (changeValue != 0)
        {
            string t = changeValue > 0 ? SpriteDatabase.GetGreenText("+" + changeValue) : SpriteDatabase.GetRedText("-" + Mathf.Abs(changeValue));

            if (reputation1_Star.fillAmount == 0)
            {
                reputation1_tmp.text = t;
                reputation_Animator.SetTrigger("reputation1");
            }
            else if (reputation2_Star.fillAmount == 0)
            {
                reputation2_tmp.text = t;
                reputation_Animator.SetTrigger("reputation2");
            }
            else if (reputation3_Star.fillAmount == 0)
            {
                reputation3_tmp.text = t;
                reputation_Animator.SetTrigger("reputation3");
            }
        }
        else
        {
            reputation1_tmp.text = string.Empty;
            reputation2_tmp.text = string.Empty;
            reputation3_tmp.text = string.Empty;
        }

        // Background fill is max patience over 90, e.g. 45 gives 0.5; for plain NPCs
        // StartConversation sets it to 1 instead, because this method returns early for them.
        imgBackgroundActiveSlider.fillAmount = (float)Character.GetMaxPatiencePoint(activeConversation) / 90f;
    }

    /// <summary>
    /// Zmeni trpelivost na obrazovce a zobrazi animace
    /// </summary>
    public void ChangeBT(int _value)
    {
        // The number label is refreshed even for a zero change; the slider and the +n/-n animation
        // only follow a non-zero change, e.g. -5 shows a red -5 and fires ShowBT.
        if(activeConversation.myNPC != null)
            BTValueTxt.text = activeConversation.myNPC.GetPatiencePoints() + "#";

        if (_value == 0)
        {
            return;
        }

        btSlider.value = activeConversation.myNPC.GetPatiencePoints();

        txtBTAnimation.text = _value > 0 ? "+" + Mathf.Abs(_value) : "-" + Mathf.Abs(_value);
        txtBTAnimation.color = _value > 0 ? Color.green : Color.red;
        myAnimation.SetTrigger("ShowBT");
    }

    public void ShakeBT()
    {
        myAnimation.SetTrigger("Shake");
    }

    /// <summary>
    /// Works the other way from ChangeBT: the slider value is written into the NPC, and the label
    /// shows the difference, e.g. going from 30 to 25 gives a red -5. ShowBT fires only after the
    /// open slide has finished, so changes made during opening update without the animation.
    /// </summary>
    public void ChangeBTFromSlider()
    {
        int oldPatience = activeConversation.myNPC.GetPatiencePoints();
        int newPatience = (int)btSlider.value;
        int difference = newPatience - oldPatience;

        activeConversation.myNPC.SetPatiencePoints((int)btSlider.value);
        BTValueTxt.text = activeConversation.myNPC.GetPatiencePoints() + "#";

        txtBTAnimation.text = difference > 0 ? "+" + Mathf.Abs(difference) : "-" + Mathf.Abs(difference);
        txtBTAnimation.color = difference > 0 ? Color.green : Color.red;

        if (startAnimationEnd)
            myAnimation.SetTrigger("ShowBT");
    }

    /// <summary>
    /// Zacina dialog.
    /// </summary>
    /// <param name="_activeConversation">Conversation to start</param>
    public void StartConversation(ConversationActive _activeConversation)
    {
        // Must run first, because it caches the open and closed y that the open slide at the end
        // relies on.
        InitAnimations();

        btSlider.interactable = false;

        Init();
        activeConversation = _activeConversation;

        if (activeConversation.myNPC != null)
        {
            // Hobo trees show the real name exactly when the archetype is known. For other trees,
            // a known archetype is recognised only with a 2 in 10 chance, since Random.Range(0,
            // 10) yields 0–9 and only 0 and 1 pass.
            if (activeConversation.myConversationTree.isHobo)
            {
                activeConversation.myNPC.SetKnown(Character.GetKnownArchetype(activeConversation.myNPC.Archetype()));
            }
            else
            {
                if (Character.GetKnownArchetype(activeConversation.myNPC.Archetype()))
                {
                    activeConversation.myNPC.SetKnown((Random.Range(0, 10) < 2));
                }
                else
                {
                    activeConversation.myNPC.SetKnown(false);
                }
            }

            NPCNameTxt.text = StringsManager.GetNameArchetype(activeConversation.myNPC.Archetype(), activeConversation.myNPC.IsKnown());
            BTValueTxt.text = activeConversation.myNPC.GetPatiencePoints() + "#";
            btSlider.value = activeConversation.myNPC.GetPatiencePoints();
        }

        // Runs after the known flag and the labels are set.
        activeConversation.InitConversation();

        // Exact type test, so subclasses of InsiderNPC get no head; the sprite is looked up by
        // archetype, with defaultHead as the fallback.
        if (activeConversation.myNPC.GetType() == typeof(InsiderNPC))
        {
            goHeadBackground.SetActive(true);
            imgHead.sprite = GUIManager.GUIInside.heads.ContainsKey(activeConversation.myNPC.Archetype()) ? GUIManager.GUIInside.heads[activeConversation.myNPC.Archetype()] : GUIManager.GUIInside.defaultHead;
        }
        else
        {
            goHeadBackground.SetActive(false);
        }

        // Plain NPCs get no reputation panel and a full background; every other char type shows
        // the panel.
        if (activeConversation.myNPC.GetCharType() == NPCAttributes.CharType.NPC)
        {
            isReputationActive = false;

            if (objForReputation.activeSelf)
            {
                objForReputation.SetActive(false);
            }

            imgBackgroundActiveSlider.fillAmount = 1;
        }
        else
        {
            isReputationActive = true;

            if (!objForReputation.activeSelf)
            {
                objForReputation.SetActive(true);
            }
        }

        // A zero change clears the three reputation labels and draws the bars for this character.
        ActualizeReputationSlider(0);
        gameObject.SetActive(true);
        txtBTAnimation.text = string.Empty;

        // Runs after the object is activated, since Unity cannot start a coroutine on an inactive
        // GameObject.
        AnimationOpenConversation();
    }

    /// <summary>
    /// Switches back from a minigame or opportunity to the reaction text and its options. The name
    /// is recomputed from Character.GetKnownArchetype rather than from the known flag set in
    /// StartConversation, so a name held back by the 2 in 10 roll appears once a reaction is shown.
    /// </summary>
    public void ShowReaction(int index, bool wantAnimation)
    {
        GUISheetItemDetail.SetPosition(null);
        opportunityManager.Hide();
        minigameManager.Hide();

        reactionManager.Show(index);

        if (wantAnimation)
        {
            AnimationShowOptions();
        }

        NPCNameTxt.text = StringsManager.GetNameArchetype(activeConversation.myNPC.Archetype(), Character.GetKnownArchetype(activeConversation.myNPC.Archetype()));
    }

    /// <summary>
    /// Hides the options and the reaction, then picks a panel by game type: begging, handling and
    /// stealing use the opportunity panel, while normal and normalTrading start a minigame with the
    /// Talk or Trading skill.
    /// </summary>
    internal void ShowGame(ConversationNodeGame nodeGame)
    {
        AnimationHideOptions();
        reactionManager.Hide();

        switch (nodeGame.gameType)
        {
            case MiniGame.GameType.begging:
            case MiniGame.GameType.handling:
            case MiniGame.GameType.stealing:
                minigameManager.Hide();
                opportunityManager.ShowOpportunity();
                break;
            case MiniGame.GameType.normal:
                Skill s = Character.GetSkill(Skill.Type.Talk);
                // The difficulty input is 11 minus the skill level, e.g. level 3 gives 8, so
                // higher levels pass lower values; the listener type decides which skill the
                // result is credited to.
                minigameManager.startMiniGame(s.GetMasterisDifficulty(), NPCDifficultyDatabase.GetAvg(11 - s.actualLvl, nodeGame.difficulty, 0, 0), new MinigameConversationListener(), ConversationManager.GetTextMinigame(nodeGame.nodeID, GUIManager.GUIConversation.activeConversation.currentNodeGameOption.gameText), nodeGame.gameType, true);
                opportunityManager.Hide();
                break;
            case MiniGame.GameType.normalTrading:
                Skill st = Character.GetSkill(Skill.Type.Trading);
                minigameManager.startMiniGame(st.GetMasterisDifficulty(), NPCDifficultyDatabase.GetAvg(11 - st.actualLvl, nodeGame.difficulty, 0, 0), new MinigameConversationTradingListener(), ConversationManager.GetTextMinigame(nodeGame.nodeID, GUIManager.GUIConversation.activeConversation.currentNodeGameOption.gameText), nodeGame.gameType, true);
                opportunityManager.Hide();
                break;
            case MiniGame.GameType.nothing:
                // Only logs an error; the reaction panel stays hidden.
                Debug.LogError("Hra je nothing");
                break;
        }
    }

	/// <summary>
	/// Result callback for the Talk minigame: it credits the Talk skill first, then passes the
	/// result to the active conversation's SelectResult.
	/// </summary>
	public class MinigameConversationListener : MiniGame.OnMiniGameResultListener
	{
		public void onMiniGameResult(MiniGame.Result result)
		{
			SkillActions.EndMiniGame(Skill.Type.Talk, result);
            GUIManager.GUIConversation.activeConversation.SelectResult(result);
        }
	}

    /// <summary>
    /// Same as MinigameConversationListener, but it credits the Trading skill.
    /// </summary>
    public class MinigameConversationTradingListener : MiniGame.OnMiniGameResultListener
    {
        public void onMiniGameResult(MiniGame.Result result)
        {
            SkillActions.EndMiniGame(Skill.Type.Trading, result);
            GUIManager.GUIConversation.activeConversation.SelectResult(result);
        }
    }

    #region Konec konverzace

    /// <summary>
    /// Konec konverzace.
    /// </summary>
    public void WantCloseConversation()
    {
        // Clears the place type before the close slide starts; WantCloseGUI runs while the panel
        // is still sliding, and the GUI only finishes closing when CloseConversation ends.
        ConversationActive.placeType = PlaceOfInterest.PlaceType.Null;
        AnimationCloseConversation();
        WantCloseGUI();
    }

    /// <summary>
    /// Closing from the base waits for the end of the close slide, which then calls
    /// CloseGUIConversation and BaseCloseGUI.
    /// </summary>
    public override void CloseGUI()
    {
        AnimationCloseConversation();
    }

    /// <summary>
    /// Closes at once: snaps the panel to the closed y, resets the flags the slide would have left,
    /// then runs the same closing calls as CloseConversation.
    /// </summary>
    public override void PermanentCloseGUI()
    {
        convActualPosition = new Vector3(convActualPosition.x, convCloseY, convActualPosition.z);
        objectOfWholeConversation.transform.position = convActualPosition;

        startAnimationEnd = false;
        isInAnimation = false;
        canBeClosed = true;

        GUIManager.CloseGUIConversation();
        BaseCloseGUI();
    }

    public override HelpPosition GetHelpPosition()
    {
        return helpPosition;
    }

    #endregion

    /// <summary>
    /// Ignored while any slide runs. Starts from the closed y whatever the panel's current
    /// position, and sets canBeClosed and startAnimationEnd false.
    /// </summary>
    public void AnimationOpenConversation()
    {
        if (isInAnimation)
        {
            return;
        }

        isInAnimation = true;
        convActualPosition = new Vector3(objectOfWholeConversation.transform.position.x, convCloseY, objectOfWholeConversation.transform.position.z);
        objectOfWholeConversation.transform.position = convActualPosition;
        canBeClosed = false;
        startAnimationEnd = false;

        StartCoroutine(OpenConversation());
    }

    /// <summary>
    /// Moves one frame's step, then starts a fresh copy of itself for the next frame instead of
    /// looping. With a closed y of -300 and an open y of 0, the speed is 1800 per second, so at 60
    /// fps the panel travels 30 per frame and arrives in 10 frames. On arrival the y is snapped
    /// exactly and startAnimationEnd is set, which ChangeBTFromSlider and the reaction manager wait
    /// for.
    /// </summary>
    public IEnumerator OpenConversation()
    {
        yield return null;

        if (convActualPosition.y < convOpenY)
        {
            convActualPosition = new Vector3(convActualPosition.x, Mathf.Clamp(convActualPosition.y + convStepSize * Time.deltaTime, convCloseY, convOpenY), convActualPosition.z);
            objectOfWholeConversation.transform.position = convActualPosition;

            StartCoroutine(OpenConversation());
        }
        else
        {
            convActualPosition = new Vector3(convActualPosition.x, convOpenY, convActualPosition.z);
            objectOfWholeConversation.transform.position = convActualPosition;

            startAnimationEnd = true;
            canBeClosed = false;
            isInAnimation = false;
            StopCoroutine(OpenConversation());
        }
    }

    /// <summary>
    /// Same guard as opening; starts from the open y and marks inEndAnimation.
    /// </summary>
    public void AnimationCloseConversation()
    {
        if (isInAnimation)
        {
            return;
        }

        isInAnimation = true;
        convActualPosition = new Vector3(objectOfWholeConversation.transform.position.x, convOpenY, objectOfWholeConversation.transform.position.z);
        objectOfWholeConversation.transform.position = convActualPosition;
        canBeClosed = false;
        startAnimationEnd = false;
        inEndAnimation = true;

        StartCoroutine(CloseConversation());
    }

    /// <summary>
    /// Mirror of OpenConversation; only on reaching the closed y does it close the GUI through
    /// GUIManager and the base.
    /// </summary>
    public IEnumerator CloseConversation()
    {
        yield return null;

        if (convActualPosition.y > convCloseY)
        {
            convActualPosition = new Vector3(convActualPosition.x, Mathf.Clamp(convActualPosition.y - convStepSize * Time.deltaTime, convCloseY, convOpenY), convActualPosition.z);
            objectOfWholeConversation.transform.position = convActualPosition;

            StartCoroutine(CloseConversation());
        }
        else
        {
            convActualPosition = new Vector3(convActualPosition.x, convCloseY, convActualPosition.z);
            objectOfWholeConversation.transform.position = convActualPosition;

            startAnimationEnd = false;
            isInAnimation = false;
            canBeClosed = true;

            GUIManager.CloseGUIConversation();
            BaseCloseGUI();
            StopCoroutine(CloseConversation());
        }
    }

    // Animace
	void InitAnimations()
	{
		// Caches the slide endpoints from the marker transforms in world space. Both speeds are
		// six times their travel distance, so each slide takes about a sixth of a second whatever
		// the distance.
		rightSiteX = rightSite.position.x;
		leftSiteX = leftSite.position.x;
		stepSize = Mathf.Abs(rightSiteX - leftSiteX) * 6;

		leftSiteY = rightSite.position.y;

        convCloseY = closeConvTransform.position.y;
        convOpenY = openConvTransform.position.y;

        convX = openConvTransform.position.x;
        convStepSize = Mathf.Abs(convCloseY - convOpenY) * 6;
    }

	/// <summary>
	/// Places the option mask at rightSiteX and slides it left to leftSiteX; ignored while another
	/// slide runs.
	/// </summary>
	public void AnimationShowOptions()
	{
        if (isInAnimation)
        {
            return;
        }

        actualPosition = reactionManager.optionManager.maskArea.transform.position;
        actualPosition = new Vector3(rightSiteX, leftSiteY, actualPosition.z);
        reactionManager.optionManager.maskArea.transform.position = actualPosition;

        isInAnimation = true;
        StartCoroutine(ShowOpt());
	}

    /// <summary>
    /// Same self-restarting pattern as OpenConversation, clamped between the two x values.
    /// </summary>
    public IEnumerator ShowOpt()
    {
        yield return null;

        if (actualPosition.x > leftSiteX)
        {
            actualPosition = new Vector3(Mathf.Clamp(actualPosition.x - stepSize * Time.deltaTime, leftSiteX, rightSiteX), leftSiteY, actualPosition.z);
            reactionManager.optionManager.maskArea.transform.position = actualPosition;

            StartCoroutine(ShowOpt());
        }
        else
        {
            actualPosition = new Vector3(leftSiteX, leftSiteY, actualPosition.z);
            reactionManager.optionManager.maskArea.transform.position = actualPosition;
            
            isInAnimation = false;
        }
    }

    /// <summary>
    /// Reverse slide, from leftSiteX out to rightSiteX.
    /// </summary>
    public void AnimationHideOptions()
	{
        if (isInAnimation)
        {
            return;
        }

        actualPosition = reactionManager.optionManager.maskArea.transform.position;
        actualPosition = new Vector3(leftSiteX, leftSiteY, actualPosition.z);
        reactionManager.optionManager.maskArea.transform.position = actualPosition;

        isInAnimation = true;
        StartCoroutine(HideOpt());
	}

    /// <summary>
    /// Ends by snapping to rightSiteX and releasing isInAnimation.
    /// </summary>
    public IEnumerator HideOpt()
    {
        yield return null;

        if (actualPosition.x < rightSiteX)
        {
            actualPosition = new Vector3(actualPosition.x + stepSize * Time.deltaTime, leftSiteY, actualPosition.z);
            reactionManager.optionManager.maskArea.transform.position = actualPosition;
           
            StartCoroutine(HideOpt());
        }
        else
        {
            actualPosition = new Vector3(rightSiteX, leftSiteY, actualPosition.z);
            reactionManager.optionManager.maskArea.transform.position = actualPosition;
            
            isInAnimation = false;
        }
    }
}
