using System.Collections.Generic;
using BehaviorDesigner.Runtime;

/// <summary>
/// Tree variables kept per network slot. Each slot's values follow from its index alone, so the
/// host and every client give the NPC in that slot the same ones.
/// </summary>
public class CachedBehavior
{
    public class Behavior
    {
        public readonly SharedBool hasUmbrella = new SharedBool();
        /// <summary>
        /// From 0 to 1.
        /// </summary>
        public readonly SharedFloat rainAwarness = new SharedFloat();
    }

    readonly List<Behavior> behaviors = new List<Behavior>();

    /// <summary>
    /// The cache grows up to the requested slot and is never cleared.
    /// </summary>
    public Behavior Get(int index)
    {
        while (behaviors.Count <= index)
        {
            behaviors.Add(Create(behaviors.Count));
        }
        return behaviors[index];
    }

    static Behavior Create(int index)
    {
        // A seeded System.Random gives the same sequence in every process.
        System.Random random = new System.Random(index);
        Behavior behavior = new Behavior();
        // About half the pedestrians carry an umbrella.
        behavior.hasUmbrella.Value = random.NextDouble() < 0.5;
        behavior.rainAwarness.Value = (float)random.NextDouble();
        return behavior;
    }
}
