/*
 * Models an NPC line in a conversation and chooses which player options follow it.
 * GetAvailableOptions first lets ConversationNodeOption add a generated exit. It then filters
 * options by checkpoint history, conditions and the following flag, fills up to a configured
 * maximum, and returns the result in the original option order. possibleOptions and sureOptions
 * hold indices into options and are rebuilt on every call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ConversationNodeReaction : BaseConversationNode
{
  public bool isCheckpoint;
  public bool hasGeneratedExit;
  public MiniGame.Result minigameResult;
  public string showText;
  public bool dontWantExit;

  public List<ConversationForceItem> forceItems = new List<ConversationForceItem>();
  public List<ConversationNodeOption> options = new List<ConversationNodeOption>();
  public Dictionary<string, string> alternativeTexts = new Dictionary<string, string>();

  public List<int> possibleOptions = new List<int>();
  public List<int> sureOptions = new List<int>();

  public ConversationNodeReaction(string _text, ConversationTree _conversationTree)
  {
    text = _text;
    showText = text;
    conversationTree = _conversationTree;
    rewards = new List<ConversationReward>();
  }

  public ConversationNodeReaction()
  {
  }

  public override NodeType GetNodeType()
  {
    return NodeType.Reaction;
  }

  public override bool MeetsCondition()
  {
    for ( int i = 0 ; i < conditions.Count ; i++ )
    {
      var b = conditions[i].MeetsCondition();

      if ( !b )
      {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// Matches this reaction to a mini-game outcome by plain equality, independent of its conditions.
  /// </summary>
  public bool MeetsCondition(MiniGame.Result result)
  {
    return ( minigameResult == result );
  }

  #region Options

  public List<ConversationNodeOption> GetAvailableOptions()
  {
    possibleOptions.Clear();
    sureOptions.Clear();

    List<ConversationNodeOption> availableOptions = new List<ConversationNodeOption>();

    ConversationNodeOption.CreateEndOption(this);
    ConversationInfoCheckpoint checkP = null;
    bool lastPass = false;

    if ( isCheckpoint )
    {
      // Checkpoint state lives in the active conversation and is created on the first visit; with
      // isFollowing, lastPass becomes true once countPass reaches 1.
      checkP =  GUIManager.GUIConversation.activeConversation.GetInfoCheckpoint(nodeID);

      if ( checkP == null )
      {
        checkP = GUIManager.GUIConversation.activeConversation.AddInfoCheckpoint(this);
      }

      if ( isFollowing )
      {
        lastPass = checkP.countPass >= 1;
      }
    }

    for ( int i = 0 ; i < options.Count ; i++ )
    {
      var option = options[i];

      // Options whose indices the checkpoint lists as used are skipped. For following reactions,
      // an option's own isFollowing must equal lastPass unless the option is final or last, which
      // keeps exits visible.
      if ( !isCheckpoint || ( isCheckpoint && !checkP.usedInitialOptions.Contains(i) ) )
      {
        if ( option.MeetsCondition() )
        {
          if ( !isFollowing || ( isFollowing && ( lastPass == option.isFollowing || option.isFinal || option.isLast ) ) )
          {
            if ( option.hasPriority )
            {
              sureOptions.Add(i);
            }
            else
            {
              possibleOptions.Add(i);
            }
          }
        }
      }
    }

    if ( isFollowing )
    {
      // Priority options are always kept, and the remaining slots are filled with randomly ordered
      // non-priority ones. For example, with a max of 4, 1 priority option and 5 others, 3 of the
      // 5 are added. If priority options already reach the max, none are added.
      if ( sureOptions.Count < GameConfiguration.goldenConfig.conversationMAXCountOption )
      {
        possibleOptions.Sort((a, b) => { return 1 - 2 * UnityEngine.Random.Range(0, 2); });

        int count = sureOptions.Count;

        for ( int i = 0 ; i < ( GameConfiguration.goldenConfig.conversationMAXCountOption - count ) ; i++ )
        {
          if ( i < possibleOptions.Count )
          {
            sureOptions.Add(possibleOptions[i]);
          }
        }
      }
    }
    else
    {
      // Non-following reactions show every qualifying option with no cap.
      for ( int i = 0 ; i < possibleOptions.Count ; i++ )
      {
        sureOptions.Add(possibleOptions[i]);
      }
    }

    // Iterating options rather than sureOptions restores authoring order after the shuffle.
    for ( int i = 0 ; i < options.Count ; i++ )
    {
      if ( sureOptions.Contains(i) )
      {
        availableOptions.Add(options[i]);
      }
    }
    
    return availableOptions;
  }

  public void Print(List<ConversationNodeOption> options)
  {
    string s = "{ ";
    for ( int i = 0 ; i < options.Count ; i++ )
    {
      s += options[i].nodeID + "  ";
    }
  }

  #endregion

  /// <summary>
  /// Returns the position of the option with this nodeID; when none matches, it returns 0, the
  /// first option's index.
  /// </summary>
  public int GetOptionIndexFromID(string optionNodeID)
  {
    for ( int i = 0 ; i < options.Count ; i++ )
    {
      if ( options[i].nodeID == optionNodeID )
      {
        return i;
      }
    }

    return 0;
  }

  public override string GetString()
  {
    string s = string.Empty;

    s += nodeID + " isCheckpoint:" + isCheckpoint + ", hasGenExit:" + hasGeneratedExit + ", hasPrior:" + hasPriority
            + ", BT:" + patiencePoints + ", hF:" + hFactor + ", isFin:" + isFinal + ", isFol:" + isFollowing + ", next:" + ( nextNodeID == null ? "null" : nextNodeID ) + "\n";

    s += "<b>CONS:</b>";
    for ( int i = 0 ; i < conditions.Count ; i++ )
    {
      s += conditions[i].text + " ";
    }

    // Odměny
    s += "\n<b>REWS:</b>";
    for ( int i = 0 ; i < rewards.Count ; i++ )
    {
      s += rewards[i].text + " ";
    }

    s += "\n";

    return s;
  }
}
