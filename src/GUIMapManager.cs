/*
 * Shows the world map and places player markers on it. Load must run before markers update: it
 * measures the map's world-space corners into a rectangle and a rotation and picks the map image
 * for the current language. Update then moves every marker each frame and closes the map on the
 * Map or Cancel input. GetMapPosition turns a world position into a point on the image.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class GUIMapManager : MonoBehaviour
{
	public Image image_MapForTransl;

	public Sprite spr_ImgMapCS;

	public Sprite spr_ImgMapEN;

	public bool isActive;

	public const uint ITEM_MAPID = 338u;

	public List<GUIMapPlayerPoint> playerPoints;

	public int countPlayers;

	public Vector2 upperLeftWS;

	public Vector2 upperRightWS;

	public Vector2 lowerLeftWS;

	public Vector2 lowerRightWS;

	public RectTransform imgMap;

	public float cos;

	public float sin;

	public Rect worldRect;

	public void Load()
	{
		this.playerPoints[0].SetPlayer(true, SteamP2PManager.activeManager.LocalPlayer);
		Vector2 vector = new Vector2(this.lowerLeftWS.x, this.lowerLeftWS.y);
		Vector2 vector2 = new Vector2(this.lowerRightWS.x, this.lowerRightWS.y);
		Vector2 vector3 = new Vector2(this.upperRightWS.x, this.upperRightWS.y);
		Vector2 vector4 = new Vector2(this.upperLeftWS.x, this.upperLeftWS.y);
		// The rectangle is anchored at the lower-left corner; its width is the length of the lower
		// edge and its height the length of the left edge.
		this.worldRect = new Rect(vector, new Vector2((vector2 - vector).magnitude, (vector4 - vector).magnitude));
		Vector2 normalized = (vector2 - vector).normalized;
		this.cos = normalized.x;
		// These are the cos and sin of the angle that turns the lower edge onto the +x axis. For
		// example, an edge direction of (0.6, -0.8) gives cos 0.6 and sin 0.8, and GetMapPosition
		// then maps an offset of d along that edge to (d, 0).
		this.sin = -normalized.y;
		StringsManager.LanguageChanged += this.StringsManager_LanguageChanged;
		// Applied once now so the image matches the current language before any change event
		// arrives.
		this.StringsManager_LanguageChanged();
	}

	private void StringsManager_LanguageChanged()
	{
		if (MainManager.config.language == StringsManager.Language.Czech)
		{
			this.image_MapForTransl.sprite = this.spr_ImgMapCS;
		}
		else
		{
			this.image_MapForTransl.sprite = this.spr_ImgMapEN;
		}
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
		this.isActive = true;
	}

	private void Update()
	{
		for (int i = 0; i < this.playerPoints.Count; i++)
		{
			this.playerPoints[i].MyUpdate();
		}
		// Any of the three inputs closes the map; the Map axis must read exactly 1.
		if (TeamUtility.IO.InputManager.GetAxis("Map", TeamUtility.IO.PlayerID.One) == 1f || TeamUtility.IO.InputManager.GetButtonDown("Map", TeamUtility.IO.PlayerID.One) || KeyManager.GetButtonDown("Cancel"))
		{
			GUIManager.CloseGUIMap();
		}
	}

	public Vector2 GetMapPosition(Vector3 _position)
	{
		// World x and z are rotated about the rectangle's lower-left corner so the map's edges
		// line up with the axes, then normalised within the rectangle and scaled into the image's
		// local rect.
		Vector2 zero = Vector2.zero;
		Vector2 vector = new Vector2(_position.x, _position.z);
		vector -= this.worldRect.position;
		zero.x = vector.x * this.cos - vector.y * this.sin;
		zero.y = vector.x * this.sin + vector.y * this.cos;
		zero += this.worldRect.position;
		zero = Rect.PointToNormalized(this.worldRect, zero);
		zero = Rect.NormalizedToPoint(this.imgMap.rect, zero);
		return zero;
	}

	public Vector3 GetMapRotation(Vector3 _direction)
	{
		// The z angle is 160 degrees minus the sum of the direction's x and y, so (10, 20, 0)
		// gives 130.
		return new Vector3(0f, 0f, -(_direction.x + _direction.y) + 160f);
	}
}
