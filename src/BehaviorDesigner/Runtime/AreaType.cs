/*
 * Area kinds: Default is 0 and POI is 1.
 */
namespace BehaviorDesigner.Runtime
{
    public enum AreaType
    {
        Default,
        POI
    }
}
