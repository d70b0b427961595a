/*
 * Plain data for one conversation; firstNode is where hobo exit options lead back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConversationTree
{
  public string title;
  public NPCAttributes.Archetype archetype;
  public bool isHobo;
  public ConversationNodeReaction firstNode;
  public List<ConversationBye> endPhrases;
}
