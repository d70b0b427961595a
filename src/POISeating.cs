/*
 * A seating place that hands out seats and tracks crowding through each seat's load: 0 is free, 2
 * is taken, and 1 is next to a taken seat. Taking a seat marks it 2 and raises each sibling by
 * one, up to 2. GetSeat prefers free seats and only rarely gives out a crowded one. It also
 * supplies centers and ranges for IPOIWorldDimension.
 */
using UnityEngine;

[ExecuteInEditMode]
public class POISeating : PlaceOfInterest, IPOIWorldDimension
{
    [SerializeField]
    Vector3[] centers;
    [SerializeField]
    float[] ranges;
    public Seat[] seats;

    public Seat GetSeat()
    {
        // Index of the chosen free seat; -1 means none was found.
        int samp = -1;
        int dirtySamp = -1;
        bool coin = true;
        bool coin2 = true;
        for (int i = 0; i < seats.Length; i++)
        {
            if (seats[i].load == 0 && coin == true)
            {
                samp = i;
                // Each free seat found while coin is still true replaces the pick, then a 50% flip
                // may freeze it. The first free seat wins half the time, the second a quarter, and
                // so on, while the last one seen keeps all the remaining chance.
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    coin = false;
            }
            else if (seats[i].load == 1 && coin2 == true)
            {
                dirtySamp = i;
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    coin2 = false;
            }
        }

        // A free seat always wins. A load-1 seat is given only on a 5% roll and only if it has
        // more than one sibling. Otherwise the result is null.
        if (samp != -1)
        {
            IncreaseLoad(samp);
            return seats[samp];
        }
        else if (dirtySamp != -1 && UnityEngine.Random.Range(0f, 1f) < 0.05f && seats[dirtySamp].siblings.Length > 1)
        {
            IncreaseLoad(dirtySamp);
            return seats[dirtySamp];
        }

        return null;
    }

    void IncreaseLoad(int index)
    {
        Seat seat = seats[index];
        // Set to 2 without checking, so a seat that was at 1 becomes taken.
        seat.load = 2;

        for (int i = 0; i < seat.siblings.Length; i++)
        {
            // Example: siblings A and B both at 0; taking A sets A=2 and B=1, and a second taken
            // neighbour of B would set it to 2.
            if(seats[seat.siblings[i]].load < 2)
            {
                seats[seat.siblings[i]].load++;
            }
        }
   }

    public Vector3[] GetCenters()
    {
        return centers;
    }

    public float[] GetRanges()
    {
        return ranges;
    }

    [System.Serializable]
    public class Seat
    {
        public int load;
        public Vector3 position;
        public int[] siblings;
    }
}
