/// <summary>
/// Item with a float capacity; both Clone overloads return a plain memberwise copy and Load does
/// nothing.
/// </summary>
public class Bag : BaseItem {

    public float capacity
    {
        get;
        set;
    }

    public override BaseItem Clone(bool wantSame)
    {
        return this.Clone();
    }

    public override void Load()
    {

    }
}
