// The start: this program plays the engine's part. In the engine the first scene holds the game
// object and the intro scene's entry point; here they are made by hand, then frames run until the
// intro has handed over to the main menu (whose scene file is not written, so it is empty).
using System;
using System.IO;
using System.Reflection;
using core;
using shared;
using ui.mainMenu;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Start
{
    private const string FirstScene_c = "Scenes/Board/Intro";
    private const string MainMenuScene_c = "Assets/Scenes/Board/MainMenu.unity";

    public static int Main()
    {
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.path);
        Rewired.HostInput.Reset(4);
        SceneManager.LoadScene(FirstScene_c);

        GameObject gameObject = new GameObject("Game");
        gameObject.AddComponent<Game>();
        SetField(gameObject.GetComponent<Save>(), "saveFileBase", Resources.Load<TextAsset>("Save/save"));
        new GameObject("Intro").AddComponent<IntroSceneController>();

        for (int frame = 1; frame <= 10; frame++)
        {
            Host.Frame(1f / 60f);
            if (SceneManager.GetActiveScene().path == MainMenuScene_c)
            {
                Console.WriteLine("Save file: " + Path.Combine(Application.persistentDataPath, "Save", "save.yaml"));
                Console.WriteLine("Main menu reached after " + frame + " frames.");
                return 0;
            }
        }
        Console.WriteLine("The intro did not hand over to the main menu.");
        return 1;
    }

    private static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
