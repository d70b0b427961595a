/*
 * Item that turns nameOfLock, a comma-separated list, into numeric lock ids when Load runs, after
 * removing spaces.
 */
using System;
using System.Collections.Generic;


public class LockKey : BaseItem {
    public string nameOfLock { get; set; }
    public List<uint> locks;

    public override BaseItem Clone(bool wantSame) {
        return this.Clone();
    }
    public override void Load() {
        locks = new List<uint>();
        string[] vals = nameOfLock.Replace(" ", string.Empty).Split(',');
        for (int i = 0; i < vals.Length; i++) {
            try {
                uint temp;
                // A failed TryParse leaves temp at 0, so an empty or non-numeric entry adds 0. For
                // example, "3, x" gives [3, 0].
                uint.TryParse(vals[i], out temp);
                locks.Add(temp);
            } catch (Exception) {

            }
        }
    }
}
