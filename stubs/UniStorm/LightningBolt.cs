// Stand-in for UniStorm's LightningBolt component: the lightning effect the weather system is given; nothing is drawn.
using UnityEngine;

public class LightningBolt : MonoBehaviour
{
}
