/*
 * Saves and loads one character and one world as BinaryFormatter files under the game's data
 * folder, writing values in a fixed order that the matching load method reads back in that same
 * order. LoadCharacter, CreateNewWorld and LoadSavedWorld set the shared characterPath and
 * worldPath fields, and SaveCharacter, SaveWorld and AutoSave write to those paths, while Reset
 * clears them. Each character write also stores a Base64 MD5 of the file in a companion ".md5"
 * file, which is checked before a character file is loaded. AutoSave writes rotating "_b#"
 * backups, and when the main file fails to load, the load methods try those backups newest first.
 * A main file whose version is missing or below 0.12 is rewritten in the current format.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;

public static class SaveLoadManager
{
    public static string worldsPath = Application.dataPath + "/Save/Worlds/";
    public static string charactersPath = Application.dataPath + "/Save/Characters/";

    /// <summary>
    /// Full path of the active world save, ending in ".save". While it is empty, SaveWorld and the
    /// world half of the autosave do nothing.
    /// </summary>
    private static string worldPath = string.Empty;
    /// <summary>
    /// Path of the active character save, with no extension. It is set only by LoadCharacter; while
    /// empty, SaveCharacter logs an error instead of writing.
    /// </summary>
    private static string characterPath = string.Empty;

    /// <summary>
    /// Holds the last flag passed to AutoSave and decides whether InternalAutoSave also backs up
    /// the world.
    /// </summary>
    private static bool saveMap;

    private static System.Random rnd = new System.Random();
    
    /// <summary>
    /// Backup slots are numbered from 0 up to the count reached, so these limits keep every suffix
    /// a single digit, which the "_b#?" search pattern relies on.
    /// </summary>
    private const int maxPlayerBackups = 4;
    private const int maxWorldBackups = 6;

    /// <summary>
    /// Written first in every file. Loads pass the value read back to Character.Load and
    /// LoadHideouts, and a value below 0.12 triggers a rewrite.
    /// </summary>
    private const float version = 0.23f;
    public const float autoSaveInterval = 10 * 60;
    public static float lastAutoSave;

    /// <summary>
    /// Returns one entry per slot: element i-1 holds the most recently written "*.save" file in
    /// folder i, or null. Example: with maxCountWorld 3 and only folder 2 holding a.save, the
    /// result is [null, a.save, null]. World backups carry no ".save" extension, so they are never
    /// picked.
    /// </summary>
    public static FileInfo[] GetSavedWorlds(int maxCountWorld)
    {
        var dirExists = Directory.Exists(worldsPath);
        if (!dirExists)
            Directory.CreateDirectory(worldsPath);

        var saves = new FileInfo[maxCountWorld];

        for(int i = 1; i <= maxCountWorld; ++i)
        {
            string currentPath = worldsPath + "/" + i + "/";
            var dirExist = Directory.Exists(currentPath);
            if (!dirExist)
            {
                saves[i-1] = null;
                continue;
            }

            DirectoryInfo backupFolder = new DirectoryInfo(currentPath);
            var files = from file in backupFolder.GetFiles("*.save") orderby file.LastWriteTime descending select file;
            if (files.Count() > 0)
                saves[i-1] =(files.ElementAt(0));
            else
                saves[i-1] = null;
        }
        return saves;
    }

    public static void AutoSave(bool saveMap)
    {
        SaveLoadManager.saveMap = saveMap;

        InternalAutoSave();
    }

    /// <summary>
    /// The character backup runs before the world backup inside one try block, so an exception in
    /// the first skips the second, and only the stack trace is logged.
    /// </summary>
    private static void InternalAutoSave()
    {
        try
        {
            if (characterPath != string.Empty)
            {
                DirectoryInfo backupFolder = new DirectoryInfo(charactersPath);
                // With fewer than the maximum, the next index equals the count: if _b#0 and _b#1
                // exist, _b#2 is written. At the limit, the last entry of the newest-first list,
                // which is the oldest file, is overwritten, so the slots rotate. The backups go
                // through InternalCharacterSave and so get their own .md5 files.
                var files = from file in backupFolder.GetFiles(Path.GetFileName(characterPath) + "_b#?", SearchOption.AllDirectories) orderby file.LastWriteTime descending select file;
                if (files.Count() < maxPlayerBackups)
                    InternalCharacterSave(characterPath + "_b#" + files.Count());
                else
                    InternalCharacterSave(files.Last().FullName);
            }

            if (saveMap && worldPath != string.Empty)
            {
                // World backups sit next to the world file and are named after it without ".save".
                // InternalSaveWorld reads the owner id from worldPath, so the main world file must
                // already exist.
                DirectoryInfo backupFolder = new DirectoryInfo(Directory.GetParent(worldPath).FullName);
                string temp = worldPath.Replace(".save", string.Empty);
                var files = from file in backupFolder.GetFiles(Path.GetFileName(temp) + "_b#?", SearchOption.AllDirectories) orderby file.LastWriteTime descending select file;
                if (files.Count() < maxWorldBackups)
                    InternalSaveWorld(worldPath, temp + "_b#" + files.Count());
                else
                    InternalSaveWorld(worldPath, files.Last().FullName);
            }
        }
        catch(Exception e)
        {
            Debug.LogError("AutoSave failed. Reason: " + e.StackTrace);
        }
    }

    public static void SaveCharacter()
    {
        if (characterPath != string.Empty)
        {
            InternalCharacterSave(characterPath);
        }
        else
            Debug.LogError("characterPath is null!");
    }

    /// <summary>
    /// The file name is the Base64 of the UTF-8 bytes of mapName followed by the id as text, so
    /// each map has its own character file for the same user. When no file exists, one is created
    /// from the current player state.
    /// </summary>
    public static void LoadCharacter(CSteamID id, string mapName, DateTime timestamp)
    {
        var dirExists = Directory.Exists(charactersPath);
        if (!dirExists)
            Directory.CreateDirectory(charactersPath);
        
        string encodedId = Convert.ToBase64String(Encoding.UTF8.GetBytes(mapName + id));

        characterPath = charactersPath + encodedId;

        //Load or create
        if (File.Exists(characterPath))
        {
            // The hash check runs first, and the && skips deserializing a file whose hash does not
            // match. A file that loads but has an empty recipe list is also treated as damaged.
            bool success = ValidFile(characterPath) && InternalCharacterLoad(characterPath, false);
            //Corrupted save? we try to find another save
            if (!success || Character.Recipes.Count == 0)
            {
                DirectoryInfo backupFolder = new DirectoryInfo(charactersPath);
                var files = from file in backupFolder.GetFiles(Path.GetFileName(characterPath) + "_b#?", SearchOption.AllDirectories) orderby file.LastWriteTime descending select file;

                bool recentFound = false;
                foreach(FileInfo file in files)
                {
                    // Backups are tried newest first, and the first one that passes the hash
                    // check, loads and has recipes is kept. A backup that fails can still leave
                    // partly loaded state behind.
                    if (ValidFile(file.FullName) && InternalCharacterLoad(file.FullName, true))
                    {
                        if (Character.Recipes.Count != 0)
                        {
                            Debug.Log("Loading backup was successful");
                            recentFound = true;
                            break;
                        }
                    }
                }

                // This runs only when every backup failed but the main file had loaded. The main
                // file is read again because the backup attempts may have overwritten the loaded
                // state, and default recipes are then filled in. If the main file and all backups
                // fail, nothing further is done.
                if (!recentFound && success) //load previous save
                {
                    Debug.Log("Backup is also corrupted, using main save instead");
                    InternalCharacterLoad(characterPath, false);
                    //Character can load successfully, but does not have recipe list, fix it
                    if (Character.Recipes.Count == 0)
                        Character.Instance.FillDefaultRecipes();
                }
            }
        }
        else
        {
            InternalCharacterSave(characterPath);
        }
    }

    /// <summary>
    /// Reads the version, the position, the Y rotation and then Character data, in the order
    /// InternalCharacterSave writes them. With autoSave true (a backup is being read), the legacy
    /// rewrite in finally is suppressed so the backup is not overwritten. The stream opens outside
    /// the try block, so a missing file throws to the caller.
    /// </summary>
    private static bool InternalCharacterLoad(string path, bool autoSave)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream hFile = new FileStream(path, FileMode.Open);
        bool ret = false;

        float? loadedVersion = null;
        try
        {
            loadedVersion = (float)bf.Deserialize(hFile); //version
            SteamP2PManager.activeManager.LocalPlayer.transform.position = (SerializableVector3)BinaryFormatterExtension.DeserializeVector(bf, hFile); //character position
            SteamP2PManager.activeManager.LocalPlayer.transform.eulerAngles = new Vector3(0, (float)bf.Deserialize(hFile), 0); //character rotation
            // Saves take the position and rotation from GetLatestSnapshot, so the snapshot is
            // refreshed after the transform is set.
            SteamP2PManager.activeManager.LocalPlayer.UpdateLocalSnapshot();
            Character.Instance.Load(bf, hFile, loadedVersion.Value);
            ret = true;
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to deserialize. Reason: " + e.StackTrace);
            ret = false;
        }
        finally
        {
            hFile.Close();

            //convert save to new format
            if (!autoSave && (loadedVersion == null || (loadedVersion != null && loadedVersion < 0.12f)))
            {
                Debug.Log("Save is stored in legacy version - recreating save");
                InternalCharacterSave(path);
            }
        }
        return ret;
    }

    private static void InternalCharacterSave(string path)
    {
        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create truncates any existing file, so a failed write leaves only the part
        // written before the exception.
        FileStream hFile = new FileStream(path, FileMode.Create);
        try
        {
            bf.Serialize(hFile, version);
            BinaryFormatterExtension.SerializeVector(bf, hFile, SteamP2PManager.activeManager.LocalPlayer.GetLatestSnapshot().position);
            // This value is read back as the Y euler angle in InternalCharacterLoad.
            bf.Serialize(hFile, SteamP2PManager.activeManager.LocalPlayer.GetLatestSnapshot().rotation.x);

            Character.Instance.Save(bf, hFile);
        }
        catch(Exception e)
        {
            Debug.LogError("Failed to serialize. Reason: " + e.StackTrace);
        }
        finally
        {
            hFile.Close();
        }
        // The hash is taken after the stream is closed and even when serialization failed, so it
        // matches whatever ended up on disk.
        StoreMD5(path);
    }

    public static void CreateNewWorld(string name, ref CSteamID id, ref int maxPlayers, ref ELobbyType lobbyType, ref int indexWorld)
    {
        var dirExists = Directory.Exists(worldsPath + indexWorld);
        if (!dirExists)
            Directory.CreateDirectory(worldsPath + indexWorld);

        // worldPath must be set before CreateNewWorldSave, because that method writes to
        // worldPath.
        worldPath = worldsPath + indexWorld + "/" + name + ".save";

        CreateNewWorldSave(ref id, maxPlayers, lobbyType);
    }

    /// <summary>
    /// World files have no hash check. If InternalLoadWorld fails on the main file before the
    /// version is read, it first replaces that file with a fresh new world, and then backups are
    /// tried newest first until one loads. If none loads, nothing further happens.
    /// </summary>
    public static void LoadSavedWorld(LobbyWorld lobbyWorld)
    {
        worldPath = lobbyWorld.file.FullName;
        bool loadSuccess = InternalLoadWorld(lobbyWorld.file, false);

        //Corrupted save? we try to find another save
        if (!loadSuccess)
        {
            DirectoryInfo backupFolder = new DirectoryInfo(Directory.GetParent(worldPath).FullName);
            string temp = worldPath.Replace(".save", string.Empty);
            var files = from file in backupFolder.GetFiles(Path.GetFileName(temp) + "_b#?", SearchOption.AllDirectories) orderby file.LastWriteTime descending select file;
            foreach(FileInfo file in files)
            {
                if (InternalLoadWorld(file, true))
                {
                    Debug.Log("Loading backup was successful");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reads only the header. Outputs start at defaults, and any field read before a failure keeps
    /// its value. maxPlayers is clamped to 1..4, and the stored minutes are turned into a day count
    /// by GameTime.getDay. Unlike the load methods, a null version does not trigger a rewrite here.
    /// </summary>
    public static void GetWorldInformation(FileInfo file, out CSteamID id, out int dayCount, out int maxPlayers, out ELobbyType lobbyType)
    {
        id = CSteamID.Nil;
        dayCount = 0;
        maxPlayers = 4;
        lobbyType = ELobbyType.k_ELobbyTypePublic;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream hFile = new FileStream(file.FullName, FileMode.Open);

        float? loadedVersion = null;
        try
        {
            loadedVersion = (float)bf.Deserialize(hFile); //version
            id = (CSteamID)((ulong)bf.Deserialize(hFile));
            maxPlayers = Mathf.Clamp((int)bf.Deserialize(hFile), 1, 4);
            lobbyType = (ELobbyType)bf.Deserialize(hFile);
            dayCount = GameTime.getDay((int)bf.Deserialize(hFile)); //Game Time
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to deserialize. Reason: " + e.StackTrace);
        }
        finally
        {
            hFile.Close();

            //convert save to new format
            if (loadedVersion != null && loadedVersion < 0.12f)
            {
                Debug.Log("Save is stored in legacy version - recreating save");
                // A legacy file is rewritten as a brand-new world owned by the current user, which
                // resets time and weather. The method also sets worldPath, and the id returned to
                // the caller becomes that user's id.
                id = SteamGameManager.Instance.UserId;
                worldPath = file.FullName;
                CreateNewWorldSave(ref id, maxPlayers, lobbyType);
            }
        } 
    }

    public static void SaveWorld()
    {
        if (worldPath != string.Empty)
        {
            // Source and target are the same file, which works because InternalSaveWorld finishes
            // reading the header and closes it before opening the file for writing.
            InternalSaveWorld(worldPath, worldPath);
        }
    }

    /// <summary>
    /// Field order must mirror InternalSaveWorld and CreateNewWorldSave. With OpenOrCreate, a
    /// missing file is created empty, the first read fails and the version stays null. For a main
    /// load (autoSave false), that leads to a rewrite as a new private world for 4 players owned by
    /// the current user.
    /// </summary>
    private static bool InternalLoadWorld(FileInfo file, bool autoSave)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream hFile = new FileStream(file.FullName, FileMode.OpenOrCreate);
        bool ret = false;

        float? loadedVersion = null;
        try
        {
            loadedVersion = (float)bf.Deserialize(hFile); //version
            // The owner, maxPlayers and lobbyType are read only to move the stream past them; none
            // of them is applied here.
            CSteamID id = (CSteamID)((ulong)bf.Deserialize(hFile)); //map owner id
            int maxPlayers = (int)bf.Deserialize(hFile); //maxPlayers
            ELobbyType lobbyType = (ELobbyType)bf.Deserialize(hFile); //lobbyType
            GameTime.gameMinutes = (int)bf.Deserialize(hFile); //Game Time
            UniStormWeatherSystem_C.instance.weatherForecaster = (int)bf.Deserialize(hFile);
            UniStormWeatherSystem_C.instance.crisisSeed = (int)bf.Deserialize(hFile);
            LuxDynamicWeather.instance.AccumulatedWetness = (float)bf.Deserialize(hFile);
            LuxDynamicWeather.instance.AccumulatedCracks = (float)bf.Deserialize(hFile);
            LuxDynamicWeather.instance.AccumulatedPuddles = (float)bf.Deserialize(hFile);
            LuxDynamicWeather.instance.AccumulatedWater = (float)bf.Deserialize(hFile);
            LuxDynamicWeather.instance.AccumulatedSnow = (float)bf.Deserialize(hFile);
            LuxDynamicWeather.instance.WaterToSnow = (float)bf.Deserialize(hFile);
            NetSyncManagerHideout.LoadHideouts(bf, hFile, loadedVersion.Value);
            GameConfiguration.goldenConfig.ActualizeConfig(-1);
            ret = true;
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to deserialize " + file.Name + ". Reason: " + e.StackTrace);
            ret = false;
        }
        finally
        {
            hFile.Close();

            //convert save to new format
            if (!autoSave && (loadedVersion == null || (loadedVersion != null && loadedVersion < 0.12f)))
            {
                Debug.Log("Save is stored in legacy version - recreating save");
                CSteamID id = SteamGameManager.Instance.UserId; //map owner id
                worldPath = file.FullName;
                int maxPlayers = 4;
                ELobbyType lobbyType = ELobbyType.k_ELobbyTypePrivate;
                CreateNewWorldSave(ref id, maxPlayers, lobbyType);
            }
        }
        return ret;
    }

    /// <summary>
    /// The owner id comes from the source file's header, not from the local player, so resaves and
    /// backups keep the original owner. A Nil owner aborts before anything is written. The header
    /// read sits outside any try block: AutoSave catches a failure there, but SaveWorld does not.
    /// No .md5 is stored for world files.
    /// </summary>
    private static void InternalSaveWorld(string source, string target)
    {
        CSteamID id = CSteamID.Nil;

        BinaryFormatter bfSource = new BinaryFormatter();
        using (FileStream hFile = new FileStream(source, FileMode.Open))
        {
            float loadedVersion = (float)bfSource.Deserialize(hFile); //version
            id = (CSteamID)((ulong)bfSource.Deserialize(hFile)); //map owner id
        }

        if (id == CSteamID.Nil)
        {
            Debug.LogError("Map owner is null");
            return;
        }

        BinaryFormatter bf = new BinaryFormatter();
        FileStream hFile2 = new FileStream(target, FileMode.OpenOrCreate);
        try
        {
            bf.Serialize(hFile2, version); //version
            bf.Serialize(hFile2, id.m_SteamID); //map owner id
            // maxPlayers and lobbyType are taken from the live session rather than copied from the
            // source header.
            bf.Serialize(hFile2, SteamGameManager.Instance.currentMaxPlayers); //maxPlayers
            bf.Serialize(hFile2, SteamGameManager.Instance.actualLobbyType); //lobbyType
            bf.Serialize(hFile2, GameTime.gameMinutes); //Game Time
            bf.Serialize(hFile2, UniStormWeatherSystem_C.instance.weatherForecaster);
            bf.Serialize(hFile2, UniStormWeatherSystem_C.instance.crisisSeed);
            bf.Serialize(hFile2, LuxDynamicWeather.instance.AccumulatedWetness);
            bf.Serialize(hFile2, LuxDynamicWeather.instance.AccumulatedCracks);
            bf.Serialize(hFile2, LuxDynamicWeather.instance.AccumulatedPuddles);
            bf.Serialize(hFile2, LuxDynamicWeather.instance.AccumulatedWater);
            bf.Serialize(hFile2, LuxDynamicWeather.instance.AccumulatedSnow);
            bf.Serialize(hFile2, LuxDynamicWeather.instance.WaterToSnow);
            NetSyncManagerHideout.SaveHideouts(bf, hFile2);
        }
        catch(Exception e)
        {
            Debug.LogError("Failed to serialize. Reason: " + e.StackTrace);
        }
        finally
        {
            hFile2.Close();
        }
    }

    /// <summary>
    /// Resets the live game state to new-world defaults while writing it: 80 game minutes,
    /// forecaster 4, a crisisSeed from 0 to 999 (Next excludes 1000) and all weather accumulators
    /// at 0. The current hideouts are then written.
    /// </summary>
    private static void CreateNewWorldSave(ref CSteamID id, int maxPlayers, ELobbyType lobbyType)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream hFile = new FileStream(worldPath, FileMode.Create);
        try
        {
            bf.Serialize(hFile, version); //version
            bf.Serialize(hFile, id.m_SteamID); //map owner id
            bf.Serialize(hFile, maxPlayers); //maxPlayers
            bf.Serialize(hFile, lobbyType); //lobbyType
            GameTime.gameMinutes = 80;
            bf.Serialize(hFile, 80); //Game Time
            UniStormWeatherSystem_C.instance.weatherForecaster = 4;
            bf.Serialize(hFile, UniStormWeatherSystem_C.instance.weatherForecaster);
            UniStormWeatherSystem_C.instance.crisisSeed = rnd.Next(0, 1000);
            bf.Serialize(hFile, UniStormWeatherSystem_C.instance.crisisSeed);
            LuxDynamicWeather.instance.AccumulatedWetness = 0;
            bf.Serialize(hFile, LuxDynamicWeather.instance.AccumulatedWetness);
            LuxDynamicWeather.instance.AccumulatedCracks = 0;
            bf.Serialize(hFile, LuxDynamicWeather.instance.AccumulatedCracks);
            LuxDynamicWeather.instance.AccumulatedPuddles = 0;
            bf.Serialize(hFile, LuxDynamicWeather.instance.AccumulatedPuddles);
            LuxDynamicWeather.instance.AccumulatedWater = 0;
            bf.Serialize(hFile, LuxDynamicWeather.instance.AccumulatedWater);
            LuxDynamicWeather.instance.AccumulatedSnow = 0;
            bf.Serialize(hFile, LuxDynamicWeather.instance.AccumulatedSnow);
            LuxDynamicWeather.instance.WaterToSnow = 0;
            bf.Serialize(hFile, LuxDynamicWeather.instance.WaterToSnow);
            NetSyncManagerHideout.SaveHideouts(bf, hFile);
        }
        catch(Exception e)
        {
            Debug.LogError("Failed to serialize. Reason: " + e.StackTrace);
        }
        finally
        {
            hFile.Close();
        }
    }

    /// <summary>
    /// Compares a freshly computed hash with the first line of path + ".md5". ReadLine drops the
    /// newline that StoreMD5's WriteLine added, so the strings match for an unchanged file.
    /// </summary>
    private static bool ValidFile(string path)
    {
        string hash = Get64MD5(path);
        string hash2 = GetStored64MD5(path);

        bool ret = hash == hash2 ? true : false;
        if (!ret)
            Debug.LogError("File is not valid!");
        return ret;
    }

    private static void StoreMD5(string path)
    {
        using(FileStream stream = File.Create(path + ".md5"))
        using(StreamWriter writer = new StreamWriter(stream))
        {
            writer.WriteLine(Get64MD5(path));
        }
    }

    private static string Get64MD5(string path)
    {
        using(var md5 = MD5.Create())
        using (FileStream file = File.OpenRead(path))
        { 
            // A 16-byte MD5 digest becomes a 24-character Base64 string.
            return Convert.ToBase64String(md5.ComputeHash(file));
        }
    }

    private static string GetStored64MD5(string path)
    {
        string ret = string.Empty;
        using(FileStream stream = File.Open(path + ".md5", FileMode.Open))
        using (StreamReader reader = new StreamReader(stream))
        {
            ret = reader.ReadLine();
        }
        return ret;
    }

    /// <summary>
    /// After this, SaveCharacter logs an error and SaveWorld and AutoSave skip writing until a load
    /// or create sets the paths again.
    /// </summary>
    public static void Reset()
    {
        characterPath = string.Empty;
        worldPath = string.Empty;
    }
}
