/*
 * Represents a player-selectable reply and decides what the NPC says next. A reaction filters its
 * options with MeetsCondition, while MeetsClickableCondition is a separate check over
 * clickableConditions. Once an option is chosen, GetReaction picks the following reaction from the
 * option's own reactions list. CreateEndOption adds one generated exit option to a reaction, and
 * the reaction's hasGeneratedExit flag stops repeat calls from adding another.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ConversationNodeOption : BaseConversationNode, IScrollData
{
  public int colorOption;
  public bool isQuest;
  public bool isPermanent;
  public bool isLast;
  public int countReturn;
  public string alternativeCode;
  public bool isShop;
  public int index;
  public string tag;

  public List<ConversationNodeReaction> reactions = new List<ConversationNodeReaction>();
  public List<ConversationCondition> clickableConditions = new List<ConversationCondition>();

  /// <summary>
  /// Scratch list reused by GetReaction; it is cleared at the start of each call, so its contents
  /// only mean something during that call.
  /// </summary>
  List<ConversationNodeReaction> possibleReactions = new List<ConversationNodeReaction>();

  public ConversationNodeOption()
  {
  }

  public static void CreateEndOption(ConversationNodeReaction reaction)
  {
    CreateEndOption(reaction, StringsManager.Get("GUIConversation_Option_Odejit"));
  }

  public static void CreateEndOption(ConversationNodeReaction reaction, string textOption)
  {
    // hasGeneratedExit is set at the end, so calling this on every GetAvailableOptions pass adds
    // the exit only once.
    if ( !reaction.hasGeneratedExit && !reaction.dontWantExit )
    {
      ConversationNodeOption option = new ConversationNodeOption();
      option.text = textOption;
      option.conversationTree = reaction.conversationTree;
      // The option is appended, so its index equals the count before Add; for example, it gets 3
      // when three options exist.
      option.index = reaction.options.Count;

      // Outside hobo trees, or at a hobo tree's first node, the exit only ends the talk; anywhere
      // else in a hobo tree it also leads back to the first node.
      if ( !reaction.conversationTree.isHobo || ( reaction.conversationTree.isHobo && reaction.nodeID == reaction.conversationTree.firstNode.nodeID ) )
      {
        option.isLast = true;
      }
      else
      {
        option.isLast = true;
        option.nextNodeID = reaction.conversationTree.firstNode.nodeID;
      }

      option.isPermanent = true;
      option.hasPriority = true;

      reaction.options.Add(option);
      reaction.hasGeneratedExit = true;
    }
  }

  /// <summary>
  /// Returns the first passing reaction that has priority; otherwise it picks uniformly among the
  /// passing ones, so at least one reaction is expected to pass.
  /// </summary>
  public virtual ConversationNodeReaction GetReaction()
  {
    possibleReactions.Clear();

    for ( int i = 0 ; i < reactions.Count ; i++ )
    {
      var r = reactions[i];

      if ( r.MeetsCondition() )
      {
        if ( r.hasPriority )
        {
          return r;
        }
        else
        {
          possibleReactions.Add(r);
        }
      }
    }

    return possibleReactions[UnityEngine.Random.Range(0, possibleReactions.Count)];
  }

  public bool MeetsClickableCondition()
  {
      for ( int i = 0 ; i < clickableConditions.Count ; i++ )
      {
        if ( !clickableConditions[i].MeetsCondition() )
        {
          return false;
        }
      }

    return true;
  }

  /// <summary>
  /// Handling mini-game options are hidden when the character has nothing to sell; every option
  /// also needs all its conditions true, and an empty list passes.
  /// </summary>
  public override bool MeetsCondition()
  {
    if ( GetNodeType() == NodeType.Game )
    {
      var game = (ConversationNodeGame) this;

      if ( game.gameType == MiniGame.GameType.handling && !Character.HasSellableItem() )
      {
        return false;
      }
    }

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

  public override NodeType GetNodeType()
  {
    return getNodeType();
  }

  /// <summary>
  /// Subclasses override this to change what GetNodeType reports; MeetsCondition casts to
  /// ConversationNodeGame when it reports Game.
  /// </summary>
  protected virtual NodeType getNodeType()
  {
    return NodeType.Option;
  }

  /// <summary>
  /// Builds a debug summary with Unity rich-text tags: flags on the first line, then condition,
  /// clickable-condition and reward texts.
  /// </summary>
  public override string GetString()
  {
    string s = string.Empty;

    s += nodeID + "  <color=green>" + index + " </color> isPer:" + isPermanent + ", isLast:" + isLast + " countRet:" + countReturn + ", hasPrior:" + hasPriority
            + ", BT:" + patiencePoints + ", hF:" + hFactor + ", isFin:" + isFinal + ", isFol:" + isFollowing + ", next:" + ( nextNodeID == null ? "null" : nextNodeID ) + "\n";

    // Podmínky
    s += "    <b>CONS:</b>";
    for ( int i = 0 ; i < conditions.Count ; i++ )
    {
      s += conditions[i].text + " ";
    }

    s += "\n   <b>CLICKCONS:</b>";
    for ( int i = 0 ; i < clickableConditions.Count ; i++ )
    {
      s += clickableConditions[i].text + " ";
    }

    // Odměny
    s += "\n   <b>REWS:</b>";
    for ( int i = 0 ; i < rewards.Count ; i++ )
    {
      s += rewards[i].text + " ";
    }

    s += "\n";

    return s;
  }
}
