/// <summary>
/// Reuses the non-delete drag-and-drop region behaviour unchanged under another type name.
/// </summary>
public class GUIPopupAble : GUINonDeleteArea
{
}
