using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Class for serialization of data string language to XML file
/// </summary>
[XmlRoot("strings")]
public class StringXmlParser : BaseXMLParser {
	[XmlAttribute("version")]
	public string version {
		get;
		set;
	}
	
	[XmlElement("item")]
	public List<XmlString> strings {
		get;
		set;
	}

	public override object GetObject() {
		TranslatedStrings ts = new TranslatedStrings();
		ts.translated = new Dictionary<string, string>();
		try {
			foreach (XmlString xmlStr in this.strings) {
				ts.translated.Add(xmlStr.id, xmlStr.text);
			}
			ts.version = int.Parse(this.version);
			return ts;
		} catch (System.Exception) {
			// File was deleted or there was error in XML file
		}
		return null;
	}

	public class XmlString {
		[XmlAttribute("id")]
		public string id {
			get;
			set;
		}

		[XmlAttribute("text")]
		public string text {
			get;
			set;
		}
	}
}

public class TranslatedStrings {
	public int version;
	public Dictionary<string, string> translated;
	
	public TranslatedStrings () {
		version = -1;
		translated = new Dictionary<string, string>();
	}

	public bool TryGetText (string nodeID, out string ret) {
		return translated.TryGetValue(nodeID, out ret);
	}
}

public static class StringsLanguageExtension {
	public static string ToLocalisedString(this StringsManager.Language language) {
		switch (language) {
			case StringsManager.Language.Czech: return "Čeština";
		}
		return language.ToString();
	}
}

public class StringsManager : MonoBehaviour {
	public enum Language {
		Czech,
		English,
		NA,
		Unknown,
	}

	public const string UNKOWNLANGUAGE = "unknown";

	public static Dictionary<Language, string> languageCodes = new Dictionary<Language, string>() {
		{ Language.English, "en" }, { Language.Czech, "cs" }, { Language.NA, "en" }, { Language.Unknown, UNKOWNLANGUAGE }
	};

	public static string GetLanguageCode(Language lang) {
		return languageCodes[lang];
	}

	public static TranslatedStrings strings_gui;
	public static TranslatedStrings strings_items;

	public static event System.Action LanguageChanged;
	private static void RaiseLanguageChangedEvent () {
		if (null != LanguageChanged ) {
			LanguageChanged();
		}
	}

	public static void SetLanguage(Language _language) {
		MainManager.config.language = _language;
		MainManager.ChangedOptions();
		SetLanguage();
	}

	public static void SetLanguage() {
		LoadStrings();
		RaiseLanguageChangedEvent();
	}

	public static void LoadStrings() {
		string nameFileLanguage = GetLanguageCode(MainManager.config.language) + "/";
		object objGUIStrings;
		string textGUI;
		if (XMLParserManager.TryConvertXMLParserToObject("Strings/", null, nameFileLanguage, "strings_gui", new XmlSerializer(typeof(StringXmlParser)), out objGUIStrings, out textGUI, NetSyncManagerBundles.Instance == null ? null : NetSyncManagerBundles.Instance.TextsBundle)) {
			strings_gui = (TranslatedStrings)objGUIStrings;
		} else {
			strings_gui = new TranslatedStrings();
		}

		object objItemsStrings;
		string textItems;
		if (XMLParserManager.TryConvertXMLParserToObject("Strings/", null, nameFileLanguage, "strings_items", new XmlSerializer(typeof(StringXmlParser)), out objItemsStrings, out textItems, NetSyncManagerBundles.Instance == null ? null : NetSyncManagerBundles.Instance.TextsBundle)) {
			strings_items = (TranslatedStrings)objItemsStrings;
		} else {
			strings_items = new TranslatedStrings();
		}
	}

	public static string Get (string id) {
		if (strings_gui == null) {
			SetLanguage();
		}
		string ret;
		if (strings_gui.TryGetText(id, out ret)) {
			return ret;
		}
		#if UNITY_EDITOR
		Debug.LogWarning("Translate string manager: Link to missing translate key - " + id);
		#endif
		return id;
	}

	public static string GetItemText (string id) {
		if (strings_items == null) {
			SetLanguage();
		}
		string ret;
		if (strings_items.TryGetText(id, out ret)) {
			return ret;
		}
		#if UNITY_EDITOR
		Debug.LogWarning("Translate string manager: Link to missing translate key - " + id);
		#endif
		return id;
	}

	public static string GetNameArchetype(NPCAttributes.Archetype arch, bool _iKnow) {
		if (_iKnow) {
			return Get("NPCName2_" + arch.ToString());
		}
		return Get("NPCName1_" + arch.ToString());
	}
}
