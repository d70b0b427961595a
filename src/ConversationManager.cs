/*
 * Caches parsed conversation trees per archetype, and translated node texts per language and
 * archetype, loading each from XML on first request. GetConversation returns the tree and also
 * sets the static actualArchetypeTranslation. GetText, GetTextMinigame and GetTextAlt read that
 * field, so texts come from the archetype whose conversation was requested last.
 * goldenTranslations points at the container for the configured language and is switched on every
 * language change. A tree that fails to parse is not cached and is retried on the next request.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;


public class ConversationManager : MonoBehaviour
{

    /// <summary>
    /// Shared by all callers and filled lazily by GetConversation, which stores only trees that
    /// parsed successfully.
    /// </summary>
    public static Dictionary<NPCAttributes.Archetype, ConversationTree> conversations = new Dictionary<NPCAttributes.Archetype, ConversationTree>();
    /// <summary>
    /// Holds one container per language ever selected, so switching back to a language reuses the
    /// archetype translations already loaded for it.
    /// </summary>
    public static Dictionary<StringsManager.Language, ConversationTranslationAllArchetype> dictionaryTranslations = new Dictionary<StringsManager.Language, ConversationTranslationAllArchetype>();
  
    public static ConversationTranslationAllArchetype goldenTranslations;
    /// <summary>
    /// Set as a side effect of GetConversation. It is null when that archetype's translation file
    /// did not parse, and then every text lookup returns its default.
    /// </summary>
    public static ConversationOneTranslation actualArchetypeTranslation;
    public static bool isMM = false;


    public class ConversationTranslationAllArchetype
    {
        public string languageString;
        public StringsManager.Language language;
        public Dictionary<NPCAttributes.Archetype, ConversationOneTranslation> conversations;

        public ConversationTranslationAllArchetype(StringsManager.Language lang)
        {
            language = lang;
            languageString = lang.ToString();
            conversations = new Dictionary<NPCAttributes.Archetype, ConversationOneTranslation>();
        }
    }

    public class ConversationOneTranslation
    {
        public string stringDefaultNodeID;
        public NPCAttributes.Archetype archetype;
        public TranslatedStrings translatedStrings;
    }

    /// <summary>
    /// A missing translation or missing key yields defaultText. Both branches of the inner ID_END
    /// and default-node check return defaultText, so that check does not change the result.
    /// </summary>
    public static string GetText(string nodeid, string defaultText){
        if (actualArchetypeTranslation == null)
            return defaultText;
        string translatedText;
        if (!actualArchetypeTranslation.translatedStrings.TryGetText(nodeid, out translatedText))
        {
            if (nodeid == "ID_END" || nodeid == actualArchetypeTranslation.stringDefaultNodeID)
            { //tato cast se muze vynechavat, pokud jsme resetovali checkpointy(list)
                return defaultText;
            }
            else
            {
                return defaultText;
            }
        }
        return translatedText;
    }

    public static string GetTextMinigame(string nodeid, string defaultText){
        if (actualArchetypeTranslation == null)
            return defaultText;
        // Minigame texts are keyed by the node ID plus #minigame_text, so node N is looked up as
        // N#minigame_text. The later ID_END and default-node comparison therefore sees the
        // suffixed ID.
        nodeid = nodeid + "#minigame_text";
        string translatedText;
        if (!actualArchetypeTranslation.translatedStrings.TryGetText(nodeid, out translatedText))
        {
            if (nodeid == "ID_END" || nodeid == actualArchetypeTranslation.stringDefaultNodeID)
            {
                return defaultText;
            }
            else
            {
                return defaultText;
            }
        }
        return translatedText;
    }

    public static string GetTextAlt(string nodeid, string altCode, string defaultText)
    {
        if (actualArchetypeTranslation == null)
            return defaultText;

        // Alternative texts are keyed by the node ID, #alt_ and the code, so node N with code C is
        // looked up as N#alt_C.
        nodeid = nodeid + "#alt_" + altCode;

        string translatedText;
        if (!actualArchetypeTranslation.translatedStrings.TryGetText(nodeid, out translatedText))
        {
            if (nodeid == "ID_END" || nodeid == actualArchetypeTranslation.stringDefaultNodeID)
            { //tato cast se muze vynechavat, pokud jsme resetovali checkpointy(list)
                return defaultText;
            }
            else
            {
                return defaultText;
            }
        }
        return translatedText;
    }



    /// <summary>
    /// Return nebo nahraje konverzaci pro daný archetyp.
    /// </summary>
    /// <param name="archetype"></param>
    /// <returns></returns>
    public static ConversationTree GetConversation(NPCAttributes.Archetype archetype) {
		// Makes sure goldenTranslations exists even if OnAwake has not run yet.
		if (goldenTranslations == null)
			StringsManager_LanguageChanged();
        ConversationTree conv;
        if (!conversations.TryGetValue(archetype, out conv))
        {

            // conv is always null here, because TryGetValue failed.
            if (conv == null)
            {
                conv = GetConversationFromXML(archetype);
            }
            if (conv != null)
            {
                //bylo naparsováno bez chyby
                conversations.Add(archetype, conv);
            }
        }

        if (conv != null)
        {
            // On a miss, the translation is loaded and added even if loading returned null. A null
            // entry then counts as a hit later, so a failed translation file is not retried for
            // this language.
            if (!goldenTranslations.conversations.TryGetValue(archetype, out actualArchetypeTranslation))
            {
                if (actualArchetypeTranslation == null)
                {
                    actualArchetypeTranslation = GetConversationTranslationFromXML(archetype, conv);
                }
                goldenTranslations.conversations.Add(archetype, actualArchetypeTranslation);
            }
        }

        return conv;
    }



    private static void GetPath(NPCAttributes.Archetype archetype, out string nameFile, out string filePath)
    {
        filePath = string.Empty;
        string archetypeName = archetype.ToString();
        // The folder is chosen by substring of the enum name, with Hobo tested first, then NPC,
        // and anything else going to Inside/. A name containing both Hobo and NPC goes to Hobo/.
        if (archetypeName.Contains("Hobo"))
        {
            filePath = "Hobo/";
        }
        else if (archetypeName.Contains("NPC"))
        {
            filePath = "Street/";
        }
        else
        {
            filePath = "Inside/";
        }
        nameFile = archetypeName;
    }
    private static void GetTranslatedPath(NPCAttributes.Archetype archetype, out string nameFile, out string filePath)
    {
        string archetypeName = archetype.ToString();
        nameFile = archetypeName;

        // Translated files live in one folder per language code, for every kind of archetype.
        filePath = "_translated_/" + StringsManager.GetLanguageCode(MainManager.config.language) + "/";
    }



    public static ConversationTree GetConversationFromXML(NPCAttributes.Archetype archetype)
    {
        object xmlParser;
        string path;
        string file;
        GetPath(archetype, out file, out path);

        string title;
        // The texts bundle is passed only when a NetSyncManagerBundles instance exists; otherwise
        // null is passed.
        if (XMLParserManager.TryConvertXMLParserToObject("Conversations/", GameConfiguration.pathConfig.folder_XML, path, file, new XmlSerializer(typeof(ConversationXmlParser)), out xmlParser, out title, NetSyncManagerBundles.Instance == null ? null : NetSyncManagerBundles.Instance.TextsBundle))
        {
            ConversationTree conversationTree = (ConversationTree)xmlParser;
            // The archetype and the parsed title are stamped onto the resulting tree.
            conversationTree.archetype = archetype;
            conversationTree.title = title;
            return conversationTree;
        }
        return null;
    }
    private static ConversationOneTranslation GetConversationTranslationFromXML(NPCAttributes.Archetype archetype, ConversationTree tree)
    {
        object xmlParser;
        string title;
        string path;
        string file;
        GetTranslatedPath(archetype, out file, out path);

        if (XMLParserManager.TryConvertXMLParserToObject("Conversations/", GameConfiguration.pathConfig.folder_XML, path, file, new XmlSerializer(typeof(StringXmlParser)), out xmlParser, out title, NetSyncManagerBundles.Instance == null ? null : NetSyncManagerBundles.Instance.TextsBundle))
        {
            return new ConversationOneTranslation()
            {
                archetype = archetype,
                stringDefaultNodeID = tree.firstNode.nodeID,
                translatedStrings = (TranslatedStrings)xmlParser
            };
        }
        return null;
    }

    public void OnAwake()
    {
        // Subscribes to language changes and applies the current language at once, so
        // goldenTranslations is set before any change event fires.
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        StringsManager_LanguageChanged(); //byla awake volána a proto musím zmenit jazyk uz tady na zacatku
    }

    private static void StringsManager_LanguageChanged()
    {
		// Creates an empty container the first time a language is selected.
		if (!dictionaryTranslations.ContainsKey(MainManager.config.language)){
			ConversationTranslationAllArchetype neww = new ConversationTranslationAllArchetype(MainManager.config.language);	//vytvorit nove translations
			dictionaryTranslations.Add(MainManager.config.language, neww);									
		}
		// Only goldenTranslations switches here. actualArchetypeTranslation keeps the previous
		// language's strings until GetConversation is called again.
		goldenTranslations = dictionaryTranslations[MainManager.config.language];							//ziskej goldenTranslations
    }
}
