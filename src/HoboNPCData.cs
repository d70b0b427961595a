/*
 * Stores one NPC archetype's patience, anger and shop seed, with starting values taken from
 * Character defaults. ActualizeBT refills patience toward the archetype's maximum and copies the
 * new value into the active conversation, when there is one.
 */
using UnityEngine;

public class HoboNPCData
{
    public NPCAttributes.Archetype archetype;
    public int patiencePoints;
    public int angryTime;
    public int reputation;
    public ConversationActive myConversation;
    public int lastShopSeed;

    public HoboNPCData(NPCAttributes.Archetype _archetype)
    {
        this.archetype = _archetype;
        this.patiencePoints = Character.GetDefaultPatiencePoints(_archetype, null);
        this.angryTime = 0;
        this.lastShopSeed = Character.GetDefaultShopSeed(this.archetype);
    }

    public void ActualizeBT(){
        int maxBT = Character.GetDefaultPatiencePoints(this.archetype, null);
        if (this.patiencePoints < maxBT)
        {
            // Example: patience 2, Restore_BT 3 and a maximum of 4 give 4; the clamp keeps the
            // result between 0 and the maximum.
            int a = Mathf.Clamp(this.patiencePoints + GameConfiguration.goldenConfig.conversation.Restore_BT, 0, maxBT);
            if (this.myConversation != null)
            {
                this.myConversation.patiencePoints = a;
            }
            this.patiencePoints = a;
        }
    }
}
