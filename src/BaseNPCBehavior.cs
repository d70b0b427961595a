using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Basic.SharedVariables;
using BehaviorDesigner.Runtime.Tasks.Movement;
using UnityEngine;

/// <summary>
/// An NPC run by a behaviour tree built from the project's tasks. The tree's shared variables sit
/// in a list in a fixed order, so callers can set one by its index; the tasks reach the NPC itself
/// (Interactable, and the route of BehaviorServer) through Task.Owner. Hobos keep their patience
/// in the character's hobo data, other NPCs in the tree.
/// </summary>
public abstract class BaseNPCBehavior : Behavior, ITalkable
{
    [SerializeField]
    protected NPCProps props;

    protected readonly List<SharedVariable> variables = new List<SharedVariable>();

    protected readonly SharedArchetype archetype = new SharedArchetype();
    protected SharedAIManager manager;
    protected readonly SharedNPCModel model = new SharedNPCModel();
    protected readonly SharedInt myId = new SharedInt();
    protected readonly SharedInt patiencePoints = new SharedInt();
    protected SharedFloat time;
    protected SharedVector3Array playerPositions;
    protected readonly SharedComputations computations = new SharedComputations();
    protected readonly SharedBool inConversation = new SharedBool();
    protected readonly SharedTransform target = new SharedTransform();
    protected readonly SharedProps sharedProps = new SharedProps();
    protected readonly SharedBool hasUmbrella = new SharedBool();
    protected readonly SharedFloat rainAwarness = new SharedFloat();

    bool known;
    ConversationActive activeConversation;

    /// <summary>
    /// Set every tick by AnalyzeEnvironment from the NavMesh area under the NPC.
    /// </summary>
    public bool Interactable { get; set; }

    /// <summary>
    /// Every instance builds its own tree, since tasks keep per-NPC state.
    /// </summary>
    void Awake()
    {
        manager = ExternalBehaviorManager.GetGlobalVariable<SharedAIManager>(ExternalBehaviorManager.AIManagerVarName);
        time = ExternalBehaviorManager.GetGlobalVariable<SharedFloat>(ExternalBehaviorManager.TimeVarName);
        playerPositions = ExternalBehaviorManager.GetGlobalVariable<SharedVector3Array>(ExternalBehaviorManager.PlayerPositionsVarName);
        sharedProps.Value = props;
        rootTask = BuildTree();
    }

    /// <summary>
    /// Fills variables in the order the callers index them and returns the root task.
    /// </summary>
    protected abstract Task BuildTree();

    public virtual void SetArchetype(NPCAttributes.Archetype value)
    {
        archetype.Value = value;
    }

    public void SetId(int id)
    {
        myId.Value = id;
    }

    public SharedNPCModel GetModel()
    {
        return model;
    }

    /// <summary>
    /// Copies the value into the tree variable at that index; the tasks keep their variable.
    /// </summary>
    public void SetVariableAtIndex(int index, SharedVariable item)
    {
        variables[index].SetValue(item.GetValue());
    }

    #region ITALKABLE
    /// <summary>
    /// The archetypes named Hobo_ are hobos; every other NPC on the street is a plain NPC.
    /// </summary>
    public NPCAttributes.CharType GetCharType()
    {
        return archetype.Value.ToString().StartsWith("Hobo") ? NPCAttributes.CharType.Hobo : NPCAttributes.CharType.NPC;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// The animator of the loaded model, or null before LoadModel has finished.
    /// </summary>
    public Animator GetAnimator()
    {
        return model.Value != null ? model.Value.animator : null;
    }

    public Transform this[HumanBodyBones bone]
    {
        get
        {
            return GetAnimator().GetBoneTransform(bone);
        }
    }

    public int GetPatiencePoints()
    {
        if (GetCharType() == NPCAttributes.CharType.Hobo)
        {
            return Character.GetHoboData(archetype.Value).patiencePoints;
        }
        return patiencePoints.Value;
    }

    public void SetPatiencePoints(int value)
    {
        if (GetCharType() == NPCAttributes.CharType.Hobo)
        {
            Character.GetHoboData(archetype.Value).patiencePoints = value;
        }
        else
        {
            patiencePoints.Value = value;
        }
    }

    public bool IsInConversation()
    {
        return inConversation.Value;
    }

    public void SetInConversation(bool status)
    {
        inConversation.Value = status;
    }

    /// <summary>
    /// The tree turns the NPC to the target while in a conversation; null ends its idling.
    /// </summary>
    public void SetTarget(Transform transform)
    {
        target.Value = transform;
    }

    public abstract PlaceOfInterest.PlaceType LastVisitedPlace();

    public NPCAttributes.Archetype Archetype()
    {
        return archetype.Value;
    }

    public bool IsKnown()
    {
        return known;
    }

    public void SetKnown(bool _v)
    {
        known = _v;
    }

    public ConversationActive GetActiveConversation()
    {
        return activeConversation;
    }

    /// <summary>
    /// Replaces any previous conversation. A hobo's conversation starts from its hobo data and is
    /// registered there, so the data's patience refills reach it.
    /// </summary>
    public ConversationActive AddActiveConversation()
    {
        HoboNPCData hoboData = GetCharType() == NPCAttributes.CharType.Hobo ? Character.GetHoboData(archetype.Value) : null;
        activeConversation = new ConversationActive(this, hoboData);
        if (hoboData != null)
        {
            hoboData.myConversation = activeConversation;
        }
        return activeConversation;
    }

    public void ResetActiveConversation()
    {
        activeConversation = null;
    }
    #endregion

    protected static T Node<T>(params Task[] children) where T : ParentTask, new()
    {
        T node = new T();
        node.Children.AddRange(children);
        return node;
    }

    protected static Conditional IsTrue(SharedBool variable)
    {
        return new CompareSharedBool { variable = variable, compareTo = new SharedBool { Value = true } };
    }

    protected LoadModel ModelLoader()
    {
        return new LoadModel { manager = manager, model = model, myId = myId, archetype = archetype };
    }

    /// <summary>
    /// Runs the behaviour while the model follows the NPC and its surroundings are analysed.
    /// </summary>
    protected Parallel WithEnvironment(Task behaviour)
    {
        return Node<Parallel>(
            new AnalyzeEnvironment { time = time, playerPositions = playerPositions, computations = computations, model = model },
            new UpdateModel { model = model },
            behaviour);
    }

    /// <summary>
    /// Interrupts whatever runs after it while the NPC is in a conversation, and gives up as soon
    /// as the conversation ends.
    /// </summary>
    protected Sequence Conversation()
    {
        Sequence conversation = Node<Sequence>(
            IsTrue(inConversation),
            new LookAtTarget { model = model, target = target },
            new IdleConversation { status = inConversation, target = target });
        conversation.abortType = AbortType.Both;
        return conversation;
    }
}
