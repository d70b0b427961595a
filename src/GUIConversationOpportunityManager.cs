/*
 * Runs the opportunity panel shown when a conversation node offers a begging, stealing or handling
 * minigame. ShowOpportunity reads the node's game type. Begging starts the minigame at once.
 * Stealing and handling first fill the item table and wait for ChooseItem, which starts the
 * minigame for the picked item. currentSelectedItem is shared with the result listeners, which
 * read it through GUIManager after the minigame ends. Hide calls Resett to clear the step, skill
 * and type before it deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIConversationOpportunityManager : MonoBehaviour
{
  public GameObject[] gameObjects;
  [Header("FOR GDD")]
  public GUISheetItemDetail itemDetail;
  public GUIConversationOpportunityScrollItemTable scrollItemTable;
  public Image opportunityIcon;
  public Sprite handlingSpriteIcon;
  public Sprite beggingSpriteIcon;
  public Sprite stealingSpriteIcon;

  [Header("Cant TOUCH THIS")]
  public List<BaseItem> possibleItems = new List<BaseItem>();

  public Skill currentSkill;
  public BaseItem currentSelectedItem;
  public Step currentStep;
  public MiniGame.GameType currentType;

  public void ShowOpportunity()
  {
    gameObject.SetActive(true);
    scrollItemTable.gameObject.SetActive(false);
    // The game type comes from the conversation's current node option. The nothing and normal
    // cases return early, so the icon at the end is not activated for them.
    currentType = GUIManager.GUIConversation.activeConversation.currentNodeGameOption.gameType;
    switch (currentType)
    {
      case MiniGame.GameType.nothing:
        Debug.LogError(("zvolila se opportunity, pritom je to nothing"));
        return; 
      case MiniGame.GameType.normal:
        Debug.LogError(("zvolila se opportunity, pritom je to typ rekace game = normal"));
        // Resetting to nothing leaves the manager as if no opportunity were open.
        currentType = MiniGame.GameType.nothing;
        GUISheetItemDetail.Hide();
        return; 
      case MiniGame.GameType.begging:
      {
          opportunityIcon.sprite = beggingSpriteIcon;
        currentStep = Step.MiniGame;
        GUISheetItemDetail.Hide();
        var skill1 = Character.GetSkill(Skill.Type.Begging);
        // The first difficulty input falls as the begging level rises: level 3 passes 11 - 3 = 8,
        // and level 10 passes 1.
        GUIManager.GUIConversation.minigameManager.startMiniGame(
          skill1.GetMasterisDifficulty(),
          NPCDifficultyDatabase.GetAvg(11 - skill1.actualLvl, GUIManager.GUIConversation.activeConversation.currentNodeGameOption.difficulty,0,0),
          new BeggingListener(),
          ConversationManager.GetTextMinigame(GUIManager.GUIConversation.activeConversation.currentNodeGameOption.nodeID, GUIManager.GUIConversation.activeConversation.currentNodeGameOption.gameText),
          currentType,
          true);
        break;
      }
      case MiniGame.GameType.stealing:
        GUISheetItemDetail.SetPosition(itemDetail);
        opportunityIcon.sprite = stealingSpriteIcon;
        currentStep = Step.ChooseItem;
        possibleItems.Clear();
        currentSkill = Character.GetSkill(Skill.Type.Stealing);
        SpawnItemTableNPC spawnTableForNpc = NPCDifficultyDatabase.GetSpawnTableForNPC(GUIManager.GUIConversation.activeConversation.myNPC.Archetype());
        // Integer division halves the growth of the value passed to GetItems: level 1 gives 1 - 0
        // = 1, level 5 gives 5 - 2 = 3, and level 10 gives 10 - 4 = 6.
        var num = currentSkill.actualLvl - (currentSkill.actualLvl - 1) / 2;
        possibleItems = spawnTableForNpc.GetItems((uint) num, null);
        var text1 = StringsManager.Get("GUIConversation_Opporutnity_ChooseItemToSteal");
        scrollItemTable.Init(possibleItems, text1);
        break;
      case MiniGame.GameType.handling:
        GUISheetItemDetail.SetPosition(itemDetail);
        opportunityIcon.sprite = handlingSpriteIcon;
        currentStep = Step.ChooseItem;
        currentSkill = Character.GetSkill(Skill.Type.Trading);
        possibleItems.Clear();
        var num1 = currentSkill.actualLvl - (currentSkill.actualLvl - 1) / 2;
        // Uses the same level formula as stealing, and the sellable items are written into
        // possibleItems through the ref parameter.
        Character.GetSellableItemsFromInventory(ref possibleItems, num1);
        var text2 = StringsManager.Get("GUIConversation_Opporutnity_ChooseItemToHandle");
        scrollItemTable.Init(possibleItems, text2);
        break;
      default:
        Debug.LogError((object) ("NOTIMPLEMENTEDYET " + currentType.ToString()));
        break;
    }
    // Reached only by the cases that break out of the switch, including the default.
    opportunityIcon.gameObject.SetActive(true);
  }

  public void ChooseItem()
  {
    // The item under the table's selected slot goes through Clone(true) and is kept in
    // currentSelectedItem. HandlingListener and StealingListener read it once the minigame reports
    // its result.
    currentSelectedItem = scrollItemTable.slots[scrollItemTable.selectedSlotIndex].item.Clone(true);

    GUISheetItemDetail.Show(currentSelectedItem);
    currentStep = Step.MiniGame;
    // Both branches feed the item's stealDiff into the difficulty input; only the listener and the
    // prompt text differ by game type.
    if (currentType == MiniGame.GameType.handling)
      GUIManager.GUIConversation.minigameManager.startMiniGame(
        currentSkill.GetMasterisDifficulty(),
        NPCDifficultyDatabase.GetAvg(11 - currentSkill.actualLvl, GUIManager.GUIConversation.activeConversation.currentNodeGameOption.difficulty,currentSelectedItem.stealDiff,0), 
        new HandlingListener(),
        StringsManager.Get("GUIMinigame_Conversation_Handling"),
        currentType,
        true);
    else
      GUIManager.GUIConversation.minigameManager.startMiniGame(
        currentSkill.GetMasterisDifficulty(), 
        NPCDifficultyDatabase.GetAvg(11 - currentSkill.actualLvl, GUIManager.GUIConversation.activeConversation.currentNodeGameOption.difficulty, currentSelectedItem.stealDiff,0),
        new StealingListener(),
        StringsManager.Get("GUIMinigame_Conversation_Stealing"),
        currentType,
        true);
    // Deselect hides the item table and clears the shared selectable area.
    scrollItemTable.Deselect();
  }

  /// <summary>
  /// Clears the step, skill and type, but keeps currentSelectedItem and possibleItems.
  /// </summary>
  public void Resett()
  {
    currentStep = Step.None;
    currentSkill = null;
    currentType = MiniGame.GameType.nothing;
    opportunityIcon.gameObject.SetActive(false);
  }

  public void Hide()
  {
    Resett();
    itemDetail.gameObject.SetActive(false);
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Tracks where the panel is in its flow: ChooseItem while the item table waits for a pick,
  /// MiniGame once a minigame has started, and None after Resett.
  /// </summary>
  public enum Step
  {
    None,
    ChooseItem,
    MiniGame,
  }
}
