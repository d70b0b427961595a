/*
 * Holds one kind of buff on the character and the timed effects that feed it. The static AddEffect
 * fetches the buff of the effect's type through Character.GetBuff and notifies. It then places the
 * effect by one of four rules: Hideout, first effect, singleton source or ordinary effect. Each
 * add or removal moves sumaPercent by that effect's finalPercent, and the setter keeps
 * actualSumaPercent in step. UpdateBuffEffects counts each effect's actualTime down by the frame
 * time and calls RemoveEffect at zero. Additions and removals refresh GUISheetStatusesBuffs when
 * its Instance exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CharacterBuff : ICloneable
{
	public enum BuffType
	{
		Healing,
		Faith,
		Cure,
		Warming,
		Confidence,
		Deodor,
		Raging,
		Hideout,
		NOTHING
	}
	/// <summary>
	/// Cap on the number of effects a buff holds. When the list is full, a new effect evicts the
	/// one with the least remaining actualTime.
	/// </summary>
	public const int MAXCOUNTEFFECTS = 6;
	/// <summary>
	/// The numeric values are used by CharacterBuffEffect as indices into the configured Percent
	/// table, and AddEffect drops any lvl0 effect.
	/// </summary>
	public enum Level
	{
		lvl1 = 1, // Malý
		lvl2 = 2, // Středí
		lvl3 = 3, // Velký
		lvl0 = 0  // Invisible
	}

	public Sprite icon;
	public BuffType buffType;
	/// <summary>
	/// The summed percent scaled into 0..1. The sumaPercent setter writes it, so any direct
	/// assignment is lost on the next change.
	/// </summary>
	public float actualSumaPercent;
	float _sumaPercent;
	public List<CharacterBuffEffect> effects;
	/// <summary>
	/// Source types of the singleton effects now held. A later singleton from a listed source
	/// replaces the earlier effect instead of stacking with it.
	/// </summary>
	public List<CharacterBuffEffect.SourceType> actSingletonSources;

	string titleKey;
	string descriptionKey;

	public string title;
	public string description;

	public CharacterBuff (BuffType _buffType, string _titleKey, string _descriptionKey)
	{
		buffType = _buffType;
		sumaPercent = 0;
		effects = new List<CharacterBuffEffect> ();
		actSingletonSources = new List<CharacterBuffEffect.SourceType> ();

		titleKey = _titleKey;
		descriptionKey = _descriptionKey;
	}

	/// <summary>
	/// Every write, including the += and -= in AddEffect, passes through the setter. For example,
	/// 40 gives 0.4, 150 is clamped to 1, and a negative sum gives 0.
	/// </summary>
	public float sumaPercent{
		get{
			return _sumaPercent;
		}
		set{
			_sumaPercent = value;
			actualSumaPercent = Mathf.Clamp (_sumaPercent/100f, 0f,1f); 
		}
	}


	/// <summary>
	/// Rebuilds the buff from a loaded list. It uses the passed list object as effects and
	/// recomputes the sum and the singleton sources from scratch.
	/// </summary>
	public void LoadBuff(List<CharacterBuffEffect> _effects){
		sumaPercent = 0;
		effects = _effects;
		actSingletonSources = new List<CharacterBuffEffect.SourceType> ();
		for (int i = 0; i < effects.Count; i++) {
			sumaPercent +=  effects[i].finalPercent;
			if (effects[i].isSingleton)
				actSingletonSources.Add (effects[i].mySourceType);
		}
	}

	/// <summary>
	/// Reloads the localized title and description from the stored keys. Clone subscribes this
	/// handler to language changes.
	/// </summary>
	void StringsManager_LanguageChanged ()
	{
		title = StringsManager.Get (titleKey);
		description = StringsManager.Get (descriptionKey);

	}

	/// <summary>
	/// Adds the effects from startInd to the end one by one, with no Hideout object.
	/// </summary>
	public static void AddEffect(List<CharacterBuffEffect>newEffects, int startInd, bool wantNotificate, bool wantChangeParameter){
		for (int i = startInd; i < newEffects.Count; i++) {
			AddEffect (newEffects [i],wantNotificate, wantChangeParameter, null);
		}
	}



	public static void AddEffect(CharacterBuffEffect newEffect, bool wantNotifacte = true, bool wantChangeParameter = true, Hideout ho = null){
		// A null effect, a lvl0 effect or a NOTHING effect is dropped before any notification.
		if (newEffect == null || newEffect.buffLvl == CharacterBuff.Level.lvl0 || newEffect.myBuffType == CharacterBuff.BuffType.NOTHING)
			return;
		CharacterBuff buff = Character.GetBuff (newEffect.myBuffType);

		if (wantNotifacte == true) {
			NotificationManager.AddBuffEffect(newEffect);
		}

		// A Hideout buff holds at most one effect. With otherInformation "1_a;3;7", the first
		// field passes, the second splits into a, 3 and 7, and the entries from index 1 give [3,
		// 7]. Entries that fail to parse are skipped by the empty catch. If the first field is not
		// "1", the effect is ignored after it has already been notified.
		if (buff.buffType == BuffType.Hideout) {
			if (newEffect.otherInformation.Split ('_') [0] != "1") {
				return;
			}
		

			// RemoveEffect subtracts the previous hideout's boosts before the new effect replaces
			// it.
			if (buff.effects.Count == 1) {
				buff.RemoveEffect (0);
			}
			buff.effects.Add (newEffect);

			// The sum is assigned rather than added, so it reflects only the new effect.
			buff.sumaPercent = newEffect.finalPercent; // = jeden novy efekt

			string ss = newEffect.otherInformation.Split ('_')[1];
			string[] sss = ss.Split ( ';' );

			buff.HO_hideoutBehaviours = new List<uint> ();
			for (int i = 1; i < sss.Length; i++) {
				try {
					buff.HO_hideoutBehaviours.Add (uint.Parse (sss[i]));
				} catch (Exception ) {
				}
			}
			float tmpFloat = 0.0f;
			// Passes an empty interior list when no Hideout is given. HO_behaviour_Boost and
			// HO_behaviour_Regeneration are filled through ref.
			HideoutBehaviour.GetBehaviourResult (buff.HO_hideoutBehaviours.Count, buff.HO_hideoutBehaviours, (ho != null ? ho.GetHideoutInteriorsList () : new List<HideoutInterior>()), ref buff.HO_behaviour_Boost, ref buff.HO_behaviour_Regeneration, ref tmpFloat);

			// Boosts are added to the parameters' base values only when the caller asks for it.
			if (wantChangeParameter) {
				foreach (var boost in buff.HO_behaviour_Boost) {
					Character.GetParameter (boost.Key).ChangeBaseValue (boost.Value, false);
				}
			}
		} else if (buff.effects.Count == 0) {
			// Vytvoreni Boffu..
			buff.effects.Add (newEffect);
			buff.sumaPercent += newEffect.finalPercent;
			if (newEffect.isSingleton)
				buff.actSingletonSources.Add (newEffect.mySourceType);
		} else if (newEffect.isSingleton) {
			// Nektery zdroj muze vytvaret pouze jednne efekt..
			if (buff.actSingletonSources.Contains (newEffect.mySourceType)) {
				// Same singleton source already present: subtract the matching effect, remove it
				// and put the new one at the front. The source stays listed because it is
				// unchanged.
				int ind = 0;
				for (int i = 0; i < buff.actSingletonSources.Count; i++) {
					if (buff.effects [i].mySourceType == newEffect.mySourceType)
						ind = i;
				}
				buff.sumaPercent -= buff.effects [ind].finalPercent;
				buff.effects.RemoveAt (ind);
				buff.effects.Insert (0, newEffect);
				buff.sumaPercent += newEffect.finalPercent;
			} else {
				// New singleton source below the cap: it goes to the front of the list.
				if (buff.effects.Count < MAXCOUNTEFFECTS) {
					buff.effects.Insert (0, newEffect);
					buff.sumaPercent += newEffect.finalPercent;
					buff.actSingletonSources.Add (newEffect.mySourceType);
				} else {
					// Full list: evict the effect with the smallest actualTime, keeping the first
					// on ties because the test is strict. For times [30, 12, 50], index 1 is
					// evicted.
					float cTime = buff.effects [0].actualTime;
					int ind = 0;
					for (int i = 1; i < buff.effects.Count; i++) {
						if (buff.effects [i].actualTime < cTime) {
							cTime = buff.effects [i].actualTime;
							ind = i;
						}
					}
					buff.sumaPercent -= buff.effects [ind].finalPercent;
					if (buff.effects [ind].isSingleton)
						buff.actSingletonSources.Remove (buff.effects [ind].mySourceType);

					buff.effects.RemoveAt (ind);
					buff.effects.Insert (0, newEffect);
					buff.sumaPercent += newEffect.finalPercent;
					buff.actSingletonSources.Add (newEffect.mySourceType);
				}
			}
		} else {
			// Ordinary effects are appended at the end, while singletons go to the front.
			if (buff.effects.Count < MAXCOUNTEFFECTS) {
				buff.effects.Add (newEffect);
				buff.sumaPercent += newEffect.finalPercent;
			} else { // odstran nejstarsi
				float cTime = buff.effects [0].actualTime;
				int ind = 0;
				for (int i = 1; i < buff.effects.Count; i++) {
					if (buff.effects [i].actualTime < cTime) {
						cTime = buff.effects [i].actualTime;
						ind = i;
					}
				}
				buff.sumaPercent -= buff.effects [ind].finalPercent;
				if (buff.effects [ind].isSingleton)
					buff.actSingletonSources.Remove (buff.effects [ind].mySourceType);

				buff.effects.RemoveAt (ind);
				buff.effects.Add (newEffect);
				buff.sumaPercent += newEffect.finalPercent;
			}
		}
		if( GUISheetStatusesBuffs.Instance != null )
			GUISheetStatusesBuffs.Instance.ActualizeList (buff.buffType);
	}

	/// <summary>
	/// For the Hideout buff, subtracts every stored boost from its parameter's base value to undo
	/// what AddEffect applied. It then removes the effect's source and percent.
	/// </summary>
	public void RemoveEffect(int indexEff){
		if (buffType == BuffType.Hideout) {
			foreach (var item in HO_behaviour_Boost) {
				Character.GetParameter (item.Key).ChangeBaseValue (-item.Value, false);
			}
		}
		if (effects [indexEff].isSingleton)
			actSingletonSources.Remove (effects [indexEff].mySourceType);
		sumaPercent -= effects [indexEff].finalPercent;
		effects.RemoveAt (indexEff);

		if( GUISheetStatusesBuffs.Instance != null )
			GUISheetStatusesBuffs.Instance.ActualizeList (buffType);
	}

	/// <summary>
	/// Meant to run once per frame, because it subtracts Time.deltaTime from each effect's
	/// remaining time.
	/// </summary>
	public void UpdateBuffEffects(){
		for (int i = 0; i < effects.Count; i++) {
			effects [i].actualTime -= Time.deltaTime;
			if (effects [i].actualTime <= 0)
				RemoveEffect (i);
		}
	}

	[Header("Just becauseHO")]
	public List<uint> HO_hideoutBehaviours;
	/// <summary>
	/// Per-parameter values filled by HideoutBehaviour.GetBehaviourResult in AddEffect.
	/// RemoveEffect reads them back to reverse the boosts.
	/// </summary>
	public Dictionary <BaseParameter.Type,float> HO_behaviour_Boost = new Dictionary<BaseParameter.Type, float> ();
	public Dictionary <BaseParameter.Type,float> HO_behaviour_Regeneration = new Dictionary<BaseParameter.Type, float> ();

	/// <summary>
	/// Plain memberwise copy, with no language subscription, unlike the public Clone.
	/// </summary>
	object ICloneable.Clone ()
	{
		return this.MemberwiseClone ();
	}

	/// <summary>
	/// Copies the buff, subscribes the copy to language changes and loads its strings immediately,
	/// so title and description are set when it is returned.
	/// </summary>
	public CharacterBuff Clone(){
		CharacterBuff tmp = (CharacterBuff)base.MemberwiseClone (); 
		StringsManager.LanguageChanged += tmp.StringsManager_LanguageChanged;
		tmp.StringsManager_LanguageChanged ();
		return tmp;
	}
}
