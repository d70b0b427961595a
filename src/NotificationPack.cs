/*
 * Declares an empty MonoBehaviour and an empty serializable class, neither with fields nor
 * behavior.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPack : MonoBehaviour
{
}

[Serializable]
public class NotificationPackData
{
}
