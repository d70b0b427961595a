/*
 * A single map marker: SetPlayer binds it to a player, or hides it when given null. MyUpdate,
 * called by the map each frame, copies that player's latest snapshot position and rotation into
 * map coordinates.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class GUIMapPlayerPoint : MonoBehaviour
{
	public Image img;

	public SteamNetworkPlayer myPlayer;

	public RectTransform rectRransform;

	public void SetPlayer(bool _isLocal, SteamNetworkPlayer _player)
	{
		if (_player == null)
		{
			this.myPlayer = _player;
			base.gameObject.SetActive(false);
			return;
		}
		this.myPlayer = _player;
		base.gameObject.SetActive(true);
	}

	public void MyUpdate()
	{
		if (this.myPlayer != null)
		{
			this.rectRransform.localPosition = GUIManager.GUIMap.GetMapPosition(this.myPlayer.GetLatestSnapshot().position);
			base.transform.localEulerAngles = GUIManager.GUIMap.GetMapRotation(this.myPlayer.GetLatestSnapshot().rotation);
		}
	}
}
