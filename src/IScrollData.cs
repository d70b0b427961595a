/// <summary>
/// One entry of a scroll list. Each list casts it back to the data class its rows expect.
/// </summary>
public interface IScrollData
{
}
