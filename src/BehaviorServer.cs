using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Basic.UnityAnimator;
using BehaviorDesigner.Runtime.Tasks.Movement;

/// <summary>
/// An NPC on the host. A street NPC walks from where Initialize places it to the first place of its
/// route, turns to it and leaves; a hobo stays where it was spawned. Both stop to talk while in a
/// conversation.
/// </summary>
public class BehaviorServer : BaseNPCBehavior
{
    readonly SharedFloat speed = new SharedFloat();
    readonly SharedFloat strength = new SharedFloat();
    readonly SharedFloat idleSpeed = new SharedFloat();
    readonly SharedBool isHobo = new SharedBool();
    readonly LinkedList<PlaceOfInterest> targets = new LinkedList<PlaceOfInterest>();

    public POICluster Cluster { get; set; }
    public POICluster LastCluster { get; set; }

    /// <summary>
    /// The route: the places still ahead, the exit last.
    /// </summary>
    public LinkedList<PlaceOfInterest> Targets
    {
        get
        {
            return targets;
        }
    }

    public override void SetArchetype(NPCAttributes.Archetype value)
    {
        base.SetArchetype(value);
        isHobo.Value = GetCharType() == NPCAttributes.CharType.Hobo;
    }

    /// <summary>
    /// The type of the place the NPC is walking to or standing at, Null without a route.
    /// </summary>
    public override PlaceOfInterest.PlaceType LastVisitedPlace()
    {
        return targets.Count > 0 ? targets.First.Value.getPlaceType : PlaceOfInterest.PlaceType.Null;
    }

    protected override Task BuildTree()
    {
        // AIManagerServer sets hasUmbrella at 14 and rainAwarness at 15.
        variables.AddRange(new SharedVariable[] {
            archetype, manager, model, myId, patiencePoints, speed, strength, time,
            playerPositions, computations, inConversation, target, sharedProps, idleSpeed,
            hasUmbrella, rainAwarness, isHobo });

        Task hobo = Node<Sequence>(
            IsTrue(isHobo),
            ModelLoader(),
            WithEnvironment(Node<Selector>(Conversation(), new Idle())));

        // An NPC that finds no route in its cluster leaves at once and waits to be spawned again.
        Task street = Node<Sequence>(
            Node<Selector>(new Initialize { archetype = archetype, manager = manager, patiencePoints = patiencePoints, speed = speed, strength = strength, time = time }, new WaitOnRebirth()),
            ModelLoader(),
            WithEnvironment(Node<Selector>(Conversation(), Route())));

        return Node<Selector>(hobo, street);
    }

    /// <summary>
    /// Ends in WaitOnRebirth, which moves the NPC out of every player's reach until it is spawned
    /// again.
    /// </summary>
    Task Route()
    {
        SharedAnimatorValue speedParameter = new SharedAnimatorValue { Value = AnimatorValue.Speed };
        return Node<Sequence>(
            new SetAnimatorFloat { model = model, parameterName = speedParameter, floatValue = speed },
            Seek(),
            new SetAnimatorFloat { model = model, parameterName = speedParameter, floatValue = idleSpeed },
            new SetExitRotation(),
            new DestroyProps { model = model },
            new RemovePOI { removeAll = true },
            new WaitOnRebirth());
    }

    /// <summary>
    /// With a prop to carry, an NPC with an umbrella walks holding it.
    /// </summary>
    Task Seek()
    {
        SeekPOI seek = new SeekPOI { speed = speed, time = time };
        if (props == null)
        {
            return seek;
        }
        return Node<Selector>(
            Node<Sequence>(IsTrue(hasUmbrella), new SeekWithProps { speed = speed, time = time, props = sharedProps, model = model }),
            seek);
    }
}
