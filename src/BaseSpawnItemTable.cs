using System.Collections.Generic;

/// <summary>
/// Contract for spawn tables: a title, an Init step and GetItems returning items.
/// </summary>
public abstract class BaseSpawnItemTable {

	public abstract string GetTitle ();
	public abstract List<BaseItem> GetItems (uint count, object obj);
	public abstract void Init ();
}
