using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;

// A test through the host's own scene: a fresh Assets folder with the project's data, where the game
// writes its options and saves; the scene and the folder go at the end.
public abstract class SceneTest : IDisposable
{
    protected readonly string assets = Path.Combine(Path.GetTempPath(), "scene-" + Guid.NewGuid().ToString("N"));
    readonly string worldsPath = SaveLoadManager.worldsPath, charactersPath = SaveLoadManager.charactersPath;

    protected SceneTest()
    {
        string resources = Path.Combine(Application.dataPath, "Resources");
        foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(assets, "Resources", Path.GetRelativePath(resources, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", assets);
        SaveLoadManager.worldsPath = assets + "/Save/Worlds/"; // set when the class is first used
        SaveLoadManager.charactersPath = assets + "/Save/Characters/";
        // The pointer as a new process has it: an earlier test's place left here made MouseController
        // open the windows with the mouse in use, so a list chosen by keys lost its selection.
        Input.SetMousePosition(Vector3.zero);
        MouseController.lastMousePosition = Vector2.zero;
    }

    public virtual void Dispose()
    {
        if (SteamP2PManager.activeManager != null) SteamGameManager.Instance.Leave();
        DestroyScene();
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        SaveLoadManager.worldsPath = worldsPath;
        SaveLoadManager.charactersPath = charactersPath;
        Directory.Delete(assets, true);
    }

    protected static void DestroyScene()
    {
        foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
            UnityEngine.Object.DestroyImmediate(root);
    }

    // Input lines, each as the host's standard input gives it.
    protected static void Do(params string[] lines)
    {
        foreach (string line in lines) Program.Do(line);
    }

    // What the host's `screen` line prints.
    protected static string Screen()
    {
        TextWriter stdout = System.Console.Out;
        var screen = new StringWriter();
        System.Console.SetOut(screen);
        try { Program.Do("screen"); }
        finally { System.Console.SetOut(stdout); }
        return screen.ToString();
    }

    // The start path into the city of a new world: main menu, Start game, Host, Creategame.
    protected static void EnterCity(int frames)
    {
        Scene.Build();
        Program.Frames(1);
        Do("click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait " + frames);
    }
}
