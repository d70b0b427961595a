/// <summary>
/// Item with a wallet level from Level1 to Level5; Load does nothing and Clone(bool) returns null.
/// </summary>
public class Wallet : BaseItem {
    public enum Level {
        Level1,
        Level2,
        Level3,
        Level4,
        Level5
    }
    public Level levelWallet;

    public override void Load() {
    }

    public override BaseItem Clone(bool wantSame) {
        return null;
    }
}
