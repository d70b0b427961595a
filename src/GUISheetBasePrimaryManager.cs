/*
 * Abstract base for the sheet's top-level tabs, one per Category value. Each tab loads, is chosen
 * and unchosen, and both supplies and reacts to its secondary menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GUISheetBasePrimaryManager : MonoBehaviour
{
	public abstract void Load();

	public abstract GUISheetBasePrimaryManager.Category GetPrimaryCategory();

	public abstract void Choose();

	public abstract void Unchoose();

	public abstract List<string> GetStringsForSecMenu();

	public abstract void SetSecondaryCategory(int newIndex);

	public enum Category
	{
		Statuses,
		Char,
		Diary,
		Inv,
		Exchange,
		Fireplace,
		Crafting,
		Stash,
		Shop,
		Hideout,
		Items
	}
}
