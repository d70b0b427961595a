/*
 * Parses a force-item code into a BaseLocker.ForceItem plus the list of locker IDs it targets.
 * Later, SpawnItem hands that same item to every registered locker whose ID is in the list.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ConversationForceItem{

    public List<uint> lockerIDs;
	public BaseLocker.ForceItem myForceItem;

	/// <summary>
	/// The code is underscore-separated: item UID, semicolon-separated locker IDs, duration
	/// converted by GameTime.transform_RStoGM, item count, hFactor, and a fade-out flag that is
	/// true only for the exact string 1.
	/// </summary>
	public ConversationForceItem(string forceItemCode, string forceItemText, string reactionNodeID, int itemForceIDinMM){
		string[] parseLockers = forceItemCode.Split ('_');
		uint itemUID=uint.Parse(parseLockers[0]);
		string[] lockers = parseLockers[1].Split(';');
        this.lockerIDs = new List<uint> ();
		for (int i = 0; i < lockers.Length; i++) {
			this.lockerIDs.Add (uint.Parse (lockers[i]));
		}
		// float.Parse uses the invariant culture, so the decimal separator is always a dot.
		int howLong = GameTime.transform_RStoGM(float.Parse(parseLockers [2], CultureInfo.InvariantCulture)); 
		int numOfItems = int.Parse (parseLockers [3]);
		int hFactor = int.Parse(parseLockers [4]);
		bool fadeOut = "1".Equals(parseLockers [5]);
		this.myForceItem = new BaseLocker.ForceItem (itemUID, forceItemText, fadeOut, howLong, numOfItems, hFactor, reactionNodeID, itemForceIDinMM);
	}

	public void SpawnItem(){
		int counter = 0;
        // The source archetype is overwritten from the currently open conversation on every spawn.
        myForceItem.archetypeSource = GUIManager.GUIConversation.activeConversation.myNPC.Archetype();
		foreach (KeyValuePair<uint, BaseLocker> kp in NetSyncManagerLocker.Instance.allLockers) {
				if (this.lockerIDs.Contains (kp.Key)) {
					kp.Value.AddForceItem (this.myForceItem);		//bezpecnejší by bylo porovnávat serverID a teprve pak se tam brát
					counter++;
				}
				if (counter == this.lockerIDs.Count)				//optimalizace programu -> jakmile uz budu mít všechny locker
					return;
		}
		// Reached only when the loop ended without matching every listed ID.
		if (counter!= this.lockerIDs.Count) {
			Debug.LogError ("forceItem s textem: "+this.myForceItem.textKey+" se nespawnul ve vsech lockerech!! pravdepodobne bude neexistujicí id lockeru");
		}
	}

}
