/// <summary>
/// Contract for any source that supplies a CharacterBuffEffect.
/// </summary>
public interface IBuffEffectSource
{
    CharacterBuffEffect GetBuffEffect();
}
