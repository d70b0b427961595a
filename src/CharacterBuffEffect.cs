/*
 * Describes one timed contribution to a buff: its type, its source, its level and the percent and
 * duration it adds. The constructor derives finalPercent, the duration and the singleton flag from
 * configuration and from the source. Load rebuilds an effect from saved values through that
 * constructor.
 */
using UnityEngine;
using System;
[Serializable]
public class CharacterBuffEffect {
	public enum SourceType{
		Hideout, 
		Conversation,
		Nappost,
		Consumable,
		Fireplace
	}

	[Header("ForGDD")]
	public CharacterBuff.BuffType myBuffType;
	public SourceType mySourceType;
	public CharacterBuff.Level buffLvl;
	public int defaultTime;
	public string otherInformation;
	public int finalPercent;
	public bool isSingleton;

	// ArNeDoTknout jenom
	[Header("DontTouch")]
	public float actualTime;
	public bool isAddictive;

	/// <summary>
	/// The level comes from _buffLvlAddicted when _isAddictive is set and from _buffLvlNormal
	/// otherwise. finalPercent is read from the configured Percent table at that level's index.
	/// </summary>
	public CharacterBuffEffect(CharacterBuff.BuffType _myBuffType, SourceType _mySourceType, CharacterBuff.Level _buffLvlNormal, CharacterBuff.Level _buffLvlAddicted = CharacterBuff.Level.lvl0, string _otherInformation = "", bool _isAddictive = false){
		isAddictive = _isAddictive;
		if (isAddictive) {
			buffLvl = _buffLvlAddicted;
		} else {
			buffLvl = _buffLvlNormal;
		}
		finalPercent = GameConfiguration.goldenConfig.buff.Percent [(int)buffLvl] ;

		if(_mySourceType == SourceType.Hideout)
			defaultTime = GameConfiguration.goldenConfig.buff.timeHideout_RS;
		else
			defaultTime = GameConfiguration.goldenConfig.buff.time_RS;

		actualTime = defaultTime;

		mySourceType = _mySourceType;
		myBuffType = _myBuffType;

		// Hideout effects keep the raw info string, which AddEffect parses later. Their percent is
		// 10 when the string contains ';' and 0 otherwise, overriding the table value.
		if (_myBuffType == CharacterBuff.BuffType.Hideout) {
			otherInformation = _otherInformation;
			if( _otherInformation.Contains (";") )
				finalPercent = 10;
			else
				finalPercent = 0;

		} else {
			// For other types, the localized source label is prefixed to the info text.
			otherInformation = StringsManager.Get("BuffEffectSource_" + _mySourceType.ToString ()) + _otherInformation;
		}

		// Only Fireplace and Hideout sources are singletons.
		if(mySourceType == CharacterBuffEffect.SourceType.Fireplace || mySourceType == SourceType.Hideout) 
			isSingleton = true;
		else
			isSingleton = false;
	}

	/// <summary>
	/// Restores a saved effect. Passing addictive false makes the level equal to _buffLvl, then the
	/// raw info replaces the prefixed text and the saved isAddictive and actualTime are restored.
	/// </summary>
	public static CharacterBuffEffect Load(CharacterBuff.BuffType _myBuffType, SourceType _mySourceType, CharacterBuff.Level _buffLvl,string _otherInformation, bool _isAddictive, int _actualTime){
		CharacterBuffEffect buff = new CharacterBuffEffect (_myBuffType, _mySourceType, _buffLvl, CharacterBuff.Level.lvl0, _otherInformation, false );
		buff.otherInformation = _otherInformation;
		buff.isAddictive = _isAddictive;
		buff.actualTime = _actualTime;
		return buff;
	}
}
