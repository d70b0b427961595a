/*
 * Loads a configuration object from XML, trying an external file first, then an AssetBundle, then
 * Unity Resources. Each source is deserialized with the caller's XmlSerializer into a
 * BaseXMLParser, whose GetObject turns the parsed data into the returned object.
 */
using System.IO;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Base for XML data classes; GetObject converts the deserialized form into the object callers
/// receive.
/// </summary>
public abstract class BaseXMLParser
{
    public abstract object GetObject( );
}

public class XMLParserManager : MonoBehaviour
{


    //Pokusi se precist dany soubor
    public static bool TryConvertXMLParserToObject( string resourcePath, string configPath, string filePath, string nameFile, XmlSerializer serializer, out object result, out string resultPath, AssetBundle bundle = null )
    {
        BaseXMLParser XMLSubject;
        BaseXMLParser XMLSubject_2;
        result = null;
        resultPath = null;

        //ZISKANI PRESNE CESTY KE SOUBORU
        resultPath = configPath + filePath + nameFile;

        // String concatenation treats a null configPath as empty, so resultPath is always set; it
        // gains .xml only when the config directory exists, and later log messages reuse it even
        // for bundle and Resources loads.
        if ( configPath != null && Directory.Exists(configPath))
        {
            resultPath = resultPath + ".xml";
            FileStream stream;
            try
            {
                // Once the config directory exists this branch decides the outcome: a missing or
                // unreadable file returns false without trying the bundle or Resources.
                stream = new FileStream( resultPath, FileMode.Open );

                //zjisteni objektu
                XMLSubject = (BaseXMLParser)serializer.Deserialize( XmlReader.Create( stream ) );

                //ukonceni streamu
                stream.Close( );

                //vrati objekt
                result = XMLSubject.GetObject();

                return true;
            }
            catch
            {
                Debug.LogError( "Soubor " + resultPath + " se spatne deserializoval");
                return false;
            }
        }

        if ( bundle != null )
        {
            try
            {
                // The bundle asset is addressed by its full project path with the .xml extension;
                // a failure here is logged and falls through to Resources.
                TextAsset subFile = bundle.LoadAsset<TextAsset>( "Assets/Resources/" + resourcePath + filePath + nameFile + ".xml" );
                StringReader stringReader = new StringReader( subFile.text );
                XMLSubject_2 = (BaseXMLParser)serializer.Deserialize( XmlReader.Create( stringReader ) );
                result = XMLSubject_2.GetObject( );
                return true;
            }
            catch
            {
                Debug.LogError( "Soubor " + resultPath + " se spatne deserializoval pri cteni z bundlu");
            }
        }

        ///////RESOURCES
        try
        {

            // Resources paths omit the extension; a missing asset leaves subFile null and lands in
            // the catch, as does a result that is not a BaseXMLParser.
            TextAsset subFile = Resources.Load( resourcePath + filePath + nameFile, typeof(TextAsset) ) as TextAsset;
            StringReader stringReader = new StringReader( subFile.text );
            XMLSubject_2 = (BaseXMLParser)serializer.Deserialize( XmlReader.Create( stringReader ) );
            result = XMLSubject_2.GetObject( );

            return true;
        }
        catch
        {
            Debug.LogError( "Soubor " + resultPath + " se spatne deserializoval" );
            return false;
        }
    }

}
