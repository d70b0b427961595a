/*
 * A parameter with an unbounded base value and a separate boost value. Both change by adding
 * deltas, with an optional notification. Clones stay subscribed to language changes.
 */
using UnityEngine;
using System;

[Serializable]
public class ParameterNormal : BaseParameter {

	// load value from file
	internal void LoadValues (float _baseValue, float _boostValue)
	{
		baseValue = _baseValue;
		boostValue = _boostValue;
	}

	/// <summary>
	/// Adds the delta to the base value. The notification receives the delta truncated to int, so
	/// 2.7 is reported as 2.
	/// </summary>
	public override void ChangeBaseValue (float _val, bool isForNotification = false)
	{
		baseValue += _val;
		if (isForNotification == true) {
			NotificationManager.ChangeParameter (type, (int)_val);
		}
	}

	public override void ChangeBoostValue (float _val, bool isForNotification)
	{
		boostValue += _val;
		if (isForNotification == true) {
			NotificationManager.ChangeParameter (type, (int)_val);
		}
	}

	public ParameterNormal (Type type, string title, string description) : base (type, title, description)
	{
	}

	/// <summary>
	/// Subscribes the copy to language changes and loads its strings before returning it.
	/// </summary>
	public override BaseParameter Clone ()
	{
		ParameterNormal tmp = (ParameterNormal)base.MemberwiseClone ();
		StringsManager.LanguageChanged += tmp.StringsManager_LanguageChanged;
		tmp.StringsManager_LanguageChanged ();
		return tmp;
	}

	public override string GetString ()
	{
		string desc = string.Empty;
		desc += "  <b>" + type.ToString () + "</b> value: " + GetValue ();

		return desc;
	}

}
