/*
 * Empty serializable abstract layer between BaseInteracto and hideout interactos.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public abstract class HO_BaseInteracto : BaseInteracto {
}
