/// <summary>
/// Item with an empty Load; Clone(bool) ignores wantSame and calls the parameterless Clone.
/// </summary>
public class Scrap : BaseItem {
    
    public override BaseItem Clone(bool wantSame) {
        return this.Clone();
    }
    public override void Load() {
    }
}
