/*
 * Turns a compact conversation XML document, whose elements and attributes have short letter
 * names, into a ConversationTree object graph. The XmlRoot, XmlElement and XmlAttribute mappings
 * let XmlSerializer fill the nested Xml* holder classes. GetObject then converts the root
 * reaction, which recurses: each reaction converts its options and each option converts its own
 * reactions, so the tree is built depth-first and every node gets the same ConversationTree
 * reference. Flag attributes count only when they are exactly "true", and numeric attributes are
 * read with Int32.Parse and fall back to a default when absent. The static Print methods walk a
 * built tree and log it with indentation through Debug.Log.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot(ElementName = "conversation")]
public class ConversationXmlParser : BaseXMLParser
{
    [XmlAttribute(AttributeName = "a")]
    public string XML_CONVERSATION_ID { get; set; }

    [XmlAttribute(AttributeName = "b")]
    public string XML_CONVERSATION_NAME { get; set; }

    /// <summary>
    /// Only the exact lowercase string "true" makes GetObject set isHobo, so "True", "1" or a
    /// missing attribute all give false.
    /// </summary>
    [XmlAttribute(AttributeName = "am")]
    public string XML_CONVERSATION_IS_HOBO { get; set; }


    [XmlElement(ElementName = "e")]
    public XmlByePhrases XML_CONVERSATION_END_PHRASES { get; set; }

    /// <summary>
    /// GetObject calls ToConversationReaction on this without a null check, so every conversation
    /// document needs an h element to convert.
    /// </summary>
    [XmlElement(ElementName = "h")]
    public XmlConversationReaction XML_CONVERSATION_INITIAL_REACTION { get; set; }

    /// <summary>
    /// One farewell phrase; its af and ag attribute strings are passed unchanged to the
    /// ConversationBye constructor.
    /// </summary>
    public class XmlConversationBye
    {
        [XmlAttribute(AttributeName = "af")]
        public string XML_BYE_TEXT { get; set; }

        [XmlAttribute(AttributeName = "ag")]
        public string XML_BYE_TYPE { get; set; }

        public ConversationBye ToConversationBye()
        {
            ConversationBye bye = new ConversationBye(XML_BYE_TEXT, XML_BYE_TYPE);
            return bye;
        }
    }

    /// <summary>
    /// One node where the other side speaks; its k element holds the player options, and those hold
    /// further reactions, which makes the structure recursive.
    /// </summary>
    public class XmlConversationReaction
    {
        [XmlAttribute(AttributeName = "i")]
        public string XML_REACTION_ID { get; set; }

        [XmlAttribute(AttributeName = "j")]
        public string XML_REACTION_TEXT { get; set; }

        [XmlElement(ElementName = "k")]
        public XmlConversationOptions XML_REACTION_OPTIONS { get; set; }

        [XmlAttribute(AttributeName = "m")]
        public string XML_REACTION_IS_FINAL { get; set; }

        [XmlAttribute(AttributeName = "n")]
        public string XML_REACTION_IS_FOLLOWING { get; set; }

        /// <summary>
        /// Parsed with Int32.Parse in ToConversationReaction: "3" gives 3, a missing attribute
        /// gives 0, and non-numeric text throws FormatException.
        /// </summary>
        [XmlAttribute(AttributeName = "s")]
        public string XML_REACTION_PATIENCE_COST { get; set; }

        [XmlAttribute(AttributeName = "t")]
        public string XML_REACTION_HFACTOR { get; set; }

        [XmlElement(ElementName = "u")]
        public XmlConversationConditions XML_REACTION_CONDITIONS { get; set; }

        [XmlElement(ElementName = "w")]
        public XmlConversationRewards XML_REACTION_REWARDS { get; set; }

        /// <summary>
        /// Both this and the av attribute feed the same isCheckpoint flag, so the converted node
        /// does not keep the two kinds apart.
        /// </summary>
        [XmlAttribute(AttributeName = "ak")]
        public string XML_REACTION_IS_CHECKPOINT { get; set; }

        /// <summary>
        /// Read case-insensitively into MiniGame.Result; absent means MiniGame.Result.Null, and a
        /// name that matches no member throws ArgumentException.
        /// </summary>
        [XmlAttribute(AttributeName = "r")]
        public string XML_REACTION_MINIGAME_RESULT { get; set; }

        [XmlAttribute(AttributeName = "at")]
        public string XML_REACTION_HAS_GENERATED_EXIT { get; set; }

        [XmlAttribute(AttributeName = "ci")]
        public string XML_REATION_DONTWANTEXIT { get; set; }

        [XmlAttribute(AttributeName = "bc")]
        public string XML_REACTION_HAS_PRIORITY { get; set; }

        [XmlAttribute(AttributeName = "av")]
        public string XML_REACTION_IS_HARD_CHECKPOINT { get; set; }

        /// <summary>
        /// Copied as a plain string; nothing in this file looks up the node it refers to.
        /// </summary>
        [XmlAttribute(AttributeName = "bd")]
        public string XML_REACTION_NEXT_NODE_ID { get; set; }

        [XmlElement(ElementName = "ca")]
        public XmlConversationForceItems XML_REACTION_FORCEITEMS { get; set; }

        [XmlElement(ElementName = "ba")]
        public XmlConversationAlternativeTexts XML_REACTION_ALTERNATIVE_TEXTS { get; set; }

        [XmlAttribute(AttributeName = "cg")]
        public string XML_REACTION_SHAKEIT { get; set; }
       
        /// <summary>
        /// Starts from the text and owning tree, then fills each collection. Every list and the
        /// dictionary is always given a new instance, so a missing XML element leaves it empty
        /// rather than null. nodeID is set first because the force items built near the end copy
        /// it.
        /// </summary>
        public ConversationNodeReaction ToConversationReaction(ConversationTree conversation)
        {
            ConversationNodeReaction reaction = new ConversationNodeReaction(XML_REACTION_TEXT, conversation);

            reaction.nodeID = XML_REACTION_ID;

            reaction.options = new List<ConversationNodeOption>();
            // Both the wrapper and its inner list are checked, so a missing k element, or one with
            // no l children, just leaves options empty.
            if (XML_REACTION_OPTIONS != null && XML_REACTION_OPTIONS.XML_REACTION_OPTION != null)
            {
                foreach (XmlConversationOption option in XML_REACTION_OPTIONS.XML_REACTION_OPTION)
                {
                    // Recursive step: each option converts its own reactions, so the whole subtree
                    // below this reaction exists before the rest of this reaction's fields are
                    // set.
                    reaction.options.Add(option.ToConversationOption(conversation));
                }
            }

            // Example: m="true" gives true; m="TRUE", m="1" or no m attribute gives false.
            reaction.isFinal = "true".Equals(XML_REACTION_IS_FINAL);
            reaction.isFollowing = "true".Equals(XML_REACTION_IS_FOLLOWING);
            reaction.patiencePoints = XML_REACTION_PATIENCE_COST != null ? Int32.Parse(XML_REACTION_PATIENCE_COST) : 0;
            reaction.hFactor = XML_REACTION_HFACTOR != null ? Int32.Parse(XML_REACTION_HFACTOR) : 0;
            reaction.shakeIt = "true".Equals(XML_REACTION_SHAKEIT);

            reaction.conditions = new List<ConversationCondition>();
            if (XML_REACTION_CONDITIONS != null && XML_REACTION_CONDITIONS.conditions != null)
            {
                foreach (string condition in XML_REACTION_CONDITIONS.conditions)
                {
                    // Each v element's text becomes one condition, kept in document order.
                    reaction.conditions.Add(new ConversationCondition(condition));
                }
            }

            reaction.rewards = new List<ConversationReward>();
            // REWARDS
            if (XML_REACTION_REWARDS != null && XML_REACTION_REWARDS.rewards != null)
            {
                foreach (string rewards in XML_REACTION_REWARDS.rewards)
                {
                    reaction.rewards.Add(new ConversationReward(rewards));
                }
            }

            reaction.alternativeTexts = new Dictionary<string, string>();
            // ALTERNATIVE TEXTS
            if (XML_REACTION_ALTERNATIVE_TEXTS != null && XML_REACTION_ALTERNATIVE_TEXTS.alternativeTexts != null)
            {
                foreach (XmlConversationAlternativeText alt in XML_REACTION_ALTERNATIVE_TEXTS.alternativeTexts)
                {
                    // Dictionary.Add throws ArgumentException on a repeated bg code and
                    // ArgumentNullException when bg is missing, so codes must be present and
                    // unique within one reaction.
                    reaction.alternativeTexts.Add(alt.ALTERNATIVE_CODE, alt.ALTERNATIVE_TEXT);
                }
            }

            reaction.isCheckpoint = "true".Equals(XML_REACTION_IS_CHECKPOINT);
            // isCheckpoint ends up true when either flag is "true"; for example, no ak and
            // av="true" still gives true.
            if (reaction.isCheckpoint == false)
            {
                reaction.isCheckpoint = "true".Equals(XML_REACTION_IS_HARD_CHECKPOINT);
            }

            reaction.hasGeneratedExit = "true".Equals(XML_REACTION_HAS_GENERATED_EXIT);
            reaction.dontWantExit = "true".Equals(XML_REATION_DONTWANTEXIT);
            reaction.hasPriority = "true".Equals(XML_REACTION_HAS_PRIORITY);

            reaction.nextNodeID = XML_REACTION_NEXT_NODE_ID;
            // The true argument makes the match ignore case, so any casing of a MiniGame.Result
            // member name is accepted.
            reaction.minigameResult = XML_REACTION_MINIGAME_RESULT != null ? (MiniGame.Result)Enum.Parse(typeof(MiniGame.Result), XML_REACTION_MINIGAME_RESULT, true) : MiniGame.Result.Null;

            reaction.forceItems = new List<ConversationForceItem>();
            if (XML_REACTION_FORCEITEMS != null && XML_REACTION_FORCEITEMS.forceItems != null)
            {
                foreach (XmlConversationForceItem fi in XML_REACTION_FORCEITEMS.forceItems) 
                {
                    // Each force item records the owning reaction's nodeID. Its ce attribute must
                    // be present and numeric: Int32.Parse throws ArgumentNullException on null and
                    // FormatException on text such as "x".
                    reaction.forceItems.Add(new ConversationForceItem(fi.FORCEITEM_CODE, fi.FORCEITEM_TEXT, reaction.nodeID, Int32.Parse(fi.FORCEITEM_ID)));
                }
            }

            return reaction;

        }
    }   

    /// <summary>
    /// One player choice under a reaction; whether it becomes a minigame node depends only on
    /// whether the o attribute is present.
    /// </summary>
    public class XmlConversationOption
    {
        [XmlAttribute(AttributeName = "y")]
        public string XML_OPTION_ID { get; set; }

        [XmlAttribute(AttributeName = "z")]
        public string XML_OPTION_TEXT { get; set; }

        [XmlElement(ElementName = "aa")]
        public XmlConversationReactions XML_OPTION_REACTIONS { get; set; }

        [XmlElement(ElementName = "ac")]
        public XmlConversationOptionConditions XML_OPTION_CONDITIONS { get; set; }

        [XmlAttribute(AttributeName = "aj")]
        public string XML_OPTION_IS_FOLLOWING { get; set; }

        [XmlAttribute(AttributeName = "al")]
        public string XML_OPTION_COUNT_RETURN { get; set; }

        [XmlAttribute(AttributeName = "an")]
        public string XML_OPTION_NEXT_NODE_ID { get; set; }

        [XmlAttribute(AttributeName = "cj")]
        public string XML_OPTION_TAG { get; set; }

        [XmlAttribute(AttributeName = "aq")]
        public string XML_OPTION_IS_LAST { get; set; }

        [XmlAttribute(AttributeName = "bi")]
        public string XML_OPTION_IS_FINAL { get; set; }

        [XmlAttribute(AttributeName = "ar")]
        public string XML_OPTION_IS_PERMANENT { get; set; }

        [XmlAttribute(AttributeName = "as")]
        public string XML_OPTION_HAS_PRIORITY { get; set; }

        [XmlAttribute(AttributeName = "au")]
        public string XML_OPTION_INDEX { get; set; }

        /// <summary>
        /// Presence alone picks the ConversationNodeGame branch in ToConversationOption, and the
        /// value must then name a MiniGame.GameType member.
        /// </summary>
        [XmlAttribute(AttributeName = "o")]
        public string XML_OPTION_MINIGAME_TYPE { get; set; }
        [XmlAttribute(AttributeName = "p")]
        public string XML_OPTION_MINIGAME_DIFFICULTY { get; set; }
        [XmlAttribute(AttributeName = "q")]
        public string XML_OPTION_MINIGAME_TEXT { get; set; }

        [XmlElement(ElementName = "aw")]
        public XmlConversationOptionClickConditions XML_OPTION_CLICK_CONDITIONS { get; set; }

        [XmlAttribute(AttributeName = "ay")]
        public string XML_OPTION_ENDNODE { get; set; }

        [XmlAttribute(AttributeName = "bj")]
        public string XML_OPTION_IS_SHOP { get; set; }

        [XmlElement(ElementName = "be")]
        public XmlConversationOptionRewards XML_OPTION_REWARDS { get; set; }

        [XmlAttribute(AttributeName = "bm")]
        public string XML_OPTION_PATIENCE_COST { get; set; }

        [XmlAttribute(AttributeName = "bn")]
        public string XML_OPTION_HFACTOR { get; set; }

        [XmlAttribute(AttributeName = "ch")]
        public string XML_OPTION_SHAKEIT { get; set; }
        /// <summary>
        /// Used only for minigame options, where a missing value gives 10 instead of the 0 most
        /// numbers get.
        /// </summary>
        [XmlAttribute(AttributeName = "ck")]
        public string XML_OPTION_PROFIT { get; set; }

        [XmlAttribute(AttributeName = "cm")]
        public string XML_OPTION_COLOR { get; set; }
        [XmlAttribute(AttributeName = "cl")]
        public string XML_OPTION_ISQUEST { get; set; }
        
        /// <summary>
        /// Returns a plain ConversationNodeOption when o is absent, otherwise a
        /// ConversationNodeGame, which the return type shows can be used as a
        /// ConversationNodeOption. Both branches set the same shared fields from the same
        /// attributes, so a new shared attribute has to be added to both branches to behave the
        /// same way.
        /// </summary>
        public ConversationNodeOption ToConversationOption(ConversationTree conversation)
        {
            if (XML_OPTION_MINIGAME_TYPE == null)
            {
                ConversationNodeOption option = new ConversationNodeOption();
                // A missing cm gives color 0; any other value must be an integer string or
                // int.Parse throws.
                option.colorOption = (this.XML_OPTION_COLOR != null ? int.Parse(this.XML_OPTION_COLOR) : 0);
                option.isQuest = "true".Equals(this.XML_OPTION_ISQUEST);

                // Every option and reaction converted from one document points at the same
                // ConversationTree, the one GetObject created.
                option.conversationTree = conversation;

                option.nodeID = XML_OPTION_ID;
                option.text = XML_OPTION_TEXT;

                option.shakeIt = "true".Equals(XML_OPTION_SHAKEIT);

                option.reactions = new List<ConversationNodeReaction>();
                if (XML_OPTION_REACTIONS != null && XML_OPTION_REACTIONS.reactions != null)
                {
                    foreach (XmlConversationReaction r in XML_OPTION_REACTIONS.reactions)
                    {
                        // Mutual recursion with ToConversationReaction; each nested reaction
                        // receives the same tree reference.
                        option.reactions.Add(r.ToConversationReaction(conversation));
                    }
                }

                option.conditions = new List<ConversationCondition>();
                if (XML_OPTION_CONDITIONS != null && XML_OPTION_CONDITIONS.conditions != null)
                {
                    foreach (string condition in XML_OPTION_CONDITIONS.conditions)
                    {
                        option.conditions.Add(new ConversationCondition(condition));
                    }
                }

                // Kept apart from conditions: these come from the aw/ax elements, while conditions
                // come from ac/ad.
                option.clickableConditions = new List<ConversationCondition>();
                if (XML_OPTION_CLICK_CONDITIONS != null && XML_OPTION_CLICK_CONDITIONS.conditions != null)
                {
                    foreach (string condition in XML_OPTION_CLICK_CONDITIONS.conditions)
                    {
                        option.clickableConditions.Add(new ConversationCondition(condition));
                    }
                }

                option.rewards = new List<ConversationReward>();

                // REWARDS
                if (XML_OPTION_REWARDS != null && XML_OPTION_REWARDS.rewards != null)
                {
                    foreach (string rewards in XML_OPTION_REWARDS.rewards)
                    {
                        option.rewards.Add(new ConversationReward(rewards));
                    }
                }

                option.tag = XML_OPTION_TAG;
                option.isFollowing = "true".Equals(XML_OPTION_IS_FOLLOWING);
                // Missing al gives 0; for example al="2" gives countReturn 2.
                option.countReturn = XML_OPTION_COUNT_RETURN != null ? Int32.Parse(XML_OPTION_COUNT_RETURN) : 0;
                option.nextNodeID = XML_OPTION_NEXT_NODE_ID;

                option.isLast = "true".Equals(XML_OPTION_IS_LAST);
                option.isPermanent = "true".Equals(XML_OPTION_IS_PERMANENT);
                option.hasPriority = "true".Equals(XML_OPTION_HAS_PRIORITY);

                // Missing au gives 0, so several options without au all end up with index 0;
                // PrintOption logs this value.
                option.index = XML_OPTION_INDEX != null ? Int32.Parse(XML_OPTION_INDEX) : 0;
                // alternativeCode is taken from the ay attribute.
                option.alternativeCode = XML_OPTION_ENDNODE;

                option.isFinal = "true".Equals(XML_OPTION_IS_FINAL);
                option.isShop = "true".Equals(XML_OPTION_IS_SHOP);
                option.patiencePoints = XML_OPTION_PATIENCE_COST != null ? Int32.Parse(XML_OPTION_PATIENCE_COST) : 0;
                option.hFactor = XML_OPTION_HFACTOR != null ? Int32.Parse(XML_OPTION_HFACTOR) : 0;
                return option;
            }
            else
            {
                // Minigame branch: it fills the same shared fields as the plain branch, then the
                // four game-only fields at the end.
                ConversationNodeGame gameOption = new ConversationNodeGame();
                gameOption.colorOption = (this.XML_OPTION_COLOR != null ? int.Parse(this.XML_OPTION_COLOR) : 0);
                gameOption.isQuest = "true".Equals(this.XML_OPTION_ISQUEST);
                gameOption.text = XML_OPTION_TEXT;
                gameOption.nodeID = XML_OPTION_ID;

                gameOption.shakeIt = "true".Equals(XML_OPTION_SHAKEIT);
                
                gameOption.reactions = new List<ConversationNodeReaction>();
                if (XML_OPTION_REACTIONS != null && XML_OPTION_REACTIONS.reactions != null)
                {
                    foreach (XmlConversationReaction r in XML_OPTION_REACTIONS.reactions)
                    {
                        gameOption.reactions.Add(r.ToConversationReaction(conversation));
                    }
                }

                gameOption.conditions = new List<ConversationCondition>();
                if (XML_OPTION_CONDITIONS != null && XML_OPTION_CONDITIONS.conditions != null)
                {
                    foreach (string condition in XML_OPTION_CONDITIONS.conditions)
                    {
                        gameOption.conditions.Add(new ConversationCondition(condition));
                    }
                }

                gameOption.clickableConditions = new List<ConversationCondition>();
                if (XML_OPTION_CLICK_CONDITIONS != null && XML_OPTION_CLICK_CONDITIONS.conditions != null)
                {
                    foreach (string condition in XML_OPTION_CLICK_CONDITIONS.conditions)
                    {
                        gameOption.clickableConditions.Add(new ConversationCondition(condition));
                    }
                }

                gameOption.rewards = new List<ConversationReward>();
      
                // REWARDS
                if (XML_OPTION_REWARDS != null && XML_OPTION_REWARDS.rewards != null)
                {
                    foreach (string rewards in XML_OPTION_REWARDS.rewards)
                    {
                        gameOption.rewards.Add(new ConversationReward(rewards));
                    }
                }

                gameOption.conversationTree = conversation;

                gameOption.tag = XML_OPTION_TAG;
                gameOption.isFollowing = "true".Equals(XML_OPTION_IS_FOLLOWING);
                gameOption.countReturn = XML_OPTION_COUNT_RETURN != null ? Int32.Parse(XML_OPTION_COUNT_RETURN) : 0;
                gameOption.nextNodeID = XML_OPTION_NEXT_NODE_ID;
                gameOption.isLast = "true".Equals(XML_OPTION_IS_LAST);
                gameOption.isPermanent = "true".Equals(XML_OPTION_IS_PERMANENT);
                gameOption.hasPriority = "true".Equals(XML_OPTION_HAS_PRIORITY);

                gameOption.index = XML_OPTION_INDEX != null ? Int32.Parse(XML_OPTION_INDEX) : 0;
                gameOption.alternativeCode = XML_OPTION_ENDNODE;


                gameOption.isFinal = "true".Equals(XML_OPTION_IS_FINAL);
                gameOption.isShop = "true".Equals(XML_OPTION_IS_SHOP);

                gameOption.patiencePoints = XML_OPTION_PATIENCE_COST != null ? Int32.Parse(XML_OPTION_PATIENCE_COST) : 0;
                gameOption.hFactor = XML_OPTION_HFACTOR != null ? Int32.Parse(XML_OPTION_HFACTOR) : 0;


                // Unlike minigameResult, this parse ignores no case, so the o value must match a
                // MiniGame.GameType member name exactly or ArgumentException is thrown.
                gameOption.gameType = (MiniGame.GameType)Enum.Parse(typeof(MiniGame.GameType), XML_OPTION_MINIGAME_TYPE);
                // Missing p gives difficulty 0.
                gameOption.difficulty = XML_OPTION_MINIGAME_DIFFICULTY != null ? Int32.Parse(XML_OPTION_MINIGAME_DIFFICULTY) : 0;
                // A missing q gives String.Empty rather than null, so gameText is never null.
                gameOption.gameText = XML_OPTION_MINIGAME_TEXT != null ? XML_OPTION_MINIGAME_TEXT : String.Empty;
                // Example: ck="25" gives profit 25, while no ck gives 10.
                gameOption.profit = XML_OPTION_PROFIT != null ? Int32.Parse(XML_OPTION_PROFIT) : 10;


                return gameOption;
            }
        }
    }

    /// <summary>
    /// The holder classes from here on each wrap one list; because XmlElement is on a List
    /// property, the items appear as repeated child elements right inside the wrapper, for example
    /// ca containing several cb elements.
    /// </summary>
    public class XmlConversationForceItems
    {
        [XmlElement(ElementName = "cb")]
        public List<XmlConversationForceItem> forceItems { get; set; }

    }

    public class XmlConversationForceItem
    {
        [XmlAttribute(AttributeName = "cc")]
        public string FORCEITEM_CODE { get; set; }

        [XmlAttribute(AttributeName = "cd")]
        public string FORCEITEM_TEXT { get; set; }

        /// <summary>
        /// Kept as text here; ToConversationReaction parses it as an integer.
        /// </summary>
        [XmlAttribute(AttributeName = "ce")]
        public string FORCEITEM_ID { get; set; }

    }

    public class XmlConversationAlternativeTexts
    {
        [XmlElement(ElementName = "bb")]
        public List<XmlConversationAlternativeText> alternativeTexts { get; set; }
    }
    public class XmlConversationAlternativeText
    {
        /// <summary>
        /// Becomes the dictionary key in ToConversationReaction's alternativeTexts, so it must be
        /// unique within one reaction.
        /// </summary>
        [XmlAttribute(AttributeName = "bg")]
        public string ALTERNATIVE_CODE { get; set; }

        [XmlAttribute(AttributeName = "bh")]
        public string ALTERNATIVE_TEXT { get; set; }
    }


    /// <summary>
    /// The e element's repeated f children; GetObject turns each into a ConversationBye, keeping
    /// their order.
    /// </summary>
    public class XmlByePhrases
    {
        [XmlElement(ElementName = "f")]
        public List<XmlConversationBye> byePhrases { get; set; }
    }

    public class XmlConversationReactions
    {
        [XmlElement(ElementName = "ab")]
        public List<XmlConversationReaction> reactions { get; set; }
    }

    /// <summary>
    /// The k element's repeated l children, each one a player option under the reaction.
    /// </summary>
    public class XmlConversationOptions
    {
        [XmlElement(ElementName = "l")]
        public List<XmlConversationOption> XML_REACTION_OPTION { get; set; }
    }

    /// <summary>
    /// Each v child carries one condition as its text content, with no attributes.
    /// </summary>
    public class XmlConversationConditions
    {
        [XmlElement(ElementName = "v")]
        public List<string> conditions { get; set; }
    }

    public class XmlConversationOptionConditions
    {
        [XmlElement(ElementName = "ad")]
        public List<string> conditions { get; set; }
    }
    public class XmlConversationOptionClickConditions
    {
        [XmlElement(ElementName = "ax")]
        public List<string> conditions { get; set; }
    }

    /// <summary>
    /// Each x child carries one reward as text; ToConversationReaction wraps each in a
    /// ConversationReward.
    /// </summary>
    public class XmlConversationRewards
    {
        [XmlElement(ElementName = "x")]
        public List<string> rewards { get; set; }
    }
    public class XmlConversationOptionRewards
    {
        [XmlElement(ElementName = "bf")]
        public List<string> rewards { get; set; }
    }

    /// <summary>
    /// Logs all end phrases, then the whole tree starting from firstNode at one tab of indentation.
    /// It needs endPhrases and firstNode to be non-null, which GetObject always sets.
    /// </summary>
    public static void PrintConversation(ConversationTree conversation)
    {
        Debug.Log("========================== BYE PHRASES ============================");

        foreach (ConversationBye bye in conversation.endPhrases)
        {
            // Text and type are joined with no separator between them.
            Debug.Log("\t" + bye.text + bye.type);
        }

        Debug.Log("========================== REACTIONS ============================");

        PrintReaction(conversation.firstNode, 1);
    }

    /// <summary>
    /// Mutually recursive with PrintOption; each level adds one tab. Example: firstNode logs at 1
    /// tab, its conditions, rewards and options at 2, and those options' reactions at 3. The order
    /// is conditions, then rewards, then options.
    /// </summary>
    public static void PrintReaction(ConversationNodeReaction reaction, int offset)
    {
        Debug.Log(new String('\t', offset) + "R:" + reaction.text + " CT: " + reaction.conversationTree);
        foreach (ConversationCondition condition in reaction.conditions)
        {
            PrintCondition(condition, offset + 1);
        }
        foreach (ConversationReward rward in reaction.rewards)
        {
            PrintReward(rward, offset + 1);
        }
        foreach (ConversationNodeOption option in reaction.options)
        {
            PrintOption(option, offset + 1);
        }
    }

    /// <summary>
    /// Logs the option's index, text, conditions and nested reactions; its rewards and clickable
    /// conditions are not logged.
    /// </summary>
    public static void PrintOption(ConversationNodeOption option, int offset)
    {
        Debug.Log(new String('\t', offset) + "V " + option.index + ":" +  option.text + " CT: " + option.conversationTree);
        foreach (ConversationCondition condition in option.conditions)
        {
            PrintCondition(condition, offset + 1);
        }
        foreach (ConversationNodeReaction reaction in option.reactions)
        {
            PrintReaction(reaction, offset + 1);
        }
    }
    public static void PrintCondition(ConversationCondition condition, int offset)
    {
        Debug.Log(new String('\t', offset) + "CON:" + condition.text);
    }
    public static void PrintReward(ConversationReward condition, int offset)
    {
        Debug.Log(new String('\t', offset) + "REW:" + condition.text + " -------------------------------------------------------REWARD" );
    }

    /// <summary>
    /// Creates the tree first so it can be passed down to every node. Bye phrases are collected
    /// into a local list, the root reaction is converted recursively, and the flag and phrases are
    /// then set on the same object.
    /// </summary>
    public override object GetObject()
    {
        ConversationTree conversation = new ConversationTree();

        List<ConversationBye> byePhrases = new List<ConversationBye>();
        ConversationNodeReaction initialReaction = new ConversationNodeReaction();

        // A missing e element, or one with no f children, leaves endPhrases as an empty list.
        if (XML_CONVERSATION_END_PHRASES != null && XML_CONVERSATION_END_PHRASES.byePhrases != null)
        {
            foreach (XmlConversationBye bye in XML_CONVERSATION_END_PHRASES.byePhrases)
            {
                byePhrases.Add(bye.ToConversationBye());
            }
        }

        // The nodes keep a reference to this same object, so the endPhrases and isHobo values set
        // after this call are visible to them as well.
        conversation.firstNode = XML_CONVERSATION_INITIAL_REACTION.ToConversationReaction(conversation);
        conversation.isHobo = "true".Equals(XML_CONVERSATION_IS_HOBO);
        conversation.endPhrases = byePhrases;                  
            
        

        return conversation;
    }
}
