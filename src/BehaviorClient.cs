using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// An NPC on a client. The host moves it through snapshots; its tree only loads and shows the
/// model, and stops it to talk while in a conversation.
/// </summary>
public class BehaviorClient : BaseNPCBehavior
{
    PlaceOfInterest.PlaceType lastVisitedPlace = PlaceOfInterest.PlaceType.Null;

    /// <summary>
    /// The NPC's slot in the host's snapshots.
    /// </summary>
    public int NetIndex { get; set; }

    /// <summary>
    /// The place the host reported when the conversation started.
    /// </summary>
    public override PlaceOfInterest.PlaceType LastVisitedPlace()
    {
        return lastVisitedPlace;
    }

    public void SetLastVisitedPlace(PlaceOfInterest.PlaceType place)
    {
        lastVisitedPlace = place;
    }

    /// <summary>
    /// Drives the walk animation with the velocity that the snapshot interpolation measures, in
    /// units per network packet.
    /// </summary>
    public void SetVelocity(Vector3 velocity)
    {
        if (model.Value != null)
        {
            model.Value.animator.SetFloat(AnimatorValue.Speed.GetHashFromValue(), velocity.magnitude);
        }
    }

    protected override Task BuildTree()
    {
        // AIManagerClient sets hasUmbrella at 9 and rainAwarness at 10.
        variables.AddRange(new SharedVariable[] {
            archetype, manager, model, myId, time, playerPositions, computations, inConversation,
            target, hasUmbrella, rainAwarness, sharedProps });

        Selector idle = Node<Selector>(Conversation());
        if (props != null)
        {
            idle.Children.Add(Node<Sequence>(IsTrue(hasUmbrella), new IdleWithProps { model = model, props = sharedProps }));
        }
        idle.Children.Add(new Idle());

        return Node<Sequence>(
            ModelLoader(),
            new SetVisibility { model = model, visible = true },
            WithEnvironment(idle));
    }
}
