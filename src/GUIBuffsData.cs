/// <summary>
/// Scroll-list data that identifies one buff row by its buff type.
/// </summary>
public class GUIBuffsData : IScrollData
{
    public CharacterBuff.BuffType buffType;
}
