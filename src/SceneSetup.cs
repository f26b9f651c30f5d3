using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scene by name when SceneManager loads it, in place of Unity's scene files: the
/// objects the code looks up, their components, the fields the inspector set and the events it
/// wired. Objects are made in hierarchy order, as Unity would load them.
/// </summary>
public static class SceneSetup
{
    static readonly string[] sounds = { "ButtonClick", "NewTurn", "TownCapture", "InfantryMarch", "ArchersMarch", "CavalryMarch" };

    public static void register()
    {
        SceneManager.sceneBuilder = buildScene;
    }

    static void buildScene(string scene)
    {
        switch (scene)
        {
            case "main_menu":
                MainMenuScene.build();
                break;
            case "1":
                buildGame(false);
                break;
            case "int_tests":
                buildGame(true);
                break;
            case "ui":
                GameUIScene.build();
                break;
            case "sound":
                buildSound();
                break;
            case "save_game_ui":
                SaveGameUIScene.build();
                break;
            case "save_game_int_test":
                new GameObject("GameConf").AddComponent<GameConf>();
                eventSystem();
                break;
        }
    }

    /// <summary>
    /// The game scene; the checks' copy runs TestGameManager and brings its own GameConf.
    /// </summary>
    static void buildGame(bool forChecks)
    {
        GameObject cameraGO = new GameObject("Main Camera");
        cameraGO.tag = "MainCamera";
        cameraGO.transform.position = new Vector3(0, 0, -10);
        Camera camera = cameraGO.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5;

        if (forChecks)
        {
            new GameObject("GameConf").AddComponent<GameConf>();
            new GameObject("GameManager").AddComponent<TestGameManager>();
        }
        else
        {
            new GameObject("GameManager").AddComponent<GameManager>();
        }
        GameAssets.fill(new GameObject("AssetManager").AddComponent<AssetManager>());
        eventSystem();
    }

    /// <summary>
    /// Sources first, SoundManager last: its Awake collects the sources already in the scene.
    /// </summary>
    static void buildSound()
    {
        foreach (string sound in sounds)
        {
            audioSource(null, sound + "AudioSource");
        }
        audioCollection("BattleCry", 3);
        audioCollection("Combat", 3);
        new GameObject("SoundManager").AddComponent<SoundManager>();
    }

    static void audioCollection(string name, int count)
    {
        GameObject collection = new GameObject(name + "AudioCollection");
        collection.tag = "Audio Collection";
        for (int i = 1; i <= count; i++)
        {
            audioSource(collection, name + i);
        }
    }

    static void audioSource(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        go.AddComponent<AudioSource>().playOnAwake = false;
    }

    public static void eventSystem()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    // UI parts used by the scene builders

    public static GameObject canvas(string name)
    {
        return new GameObject(name, typeof(Canvas));
    }

    /// <summary>A UI object under parent (a RectTransform, as Unity gives every UI object).</summary>
    public static GameObject panel(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static T child<T>(GameObject parent, string name) where T : Component
    {
        return panel(parent, name).AddComponent<T>();
    }

    public static Text text(GameObject parent, string name, string value = "")
    {
        Text txt = child<Text>(parent, name);
        txt.text = value;
        return txt;
    }

    /// <summary>
    /// A button with its label in a Text child; it plays the click sound, and calls onClick when
    /// one is given (buttons the code wires itself get none).
    /// </summary>
    public static Button button(GameObject parent, string name, string label, UnityAction onClick = null)
    {
        Button btn = child<Button>(parent, name);
        btn.onClick.AddListener(btn.gameObject.AddComponent<ButtonClickSound>().doClick);
        text(btn.gameObject, name + "Txt", label);
        if (onClick != null)
        {
            btn.onClick.AddListener(onClick);
        }
        return btn;
    }

    public static Slider slider(GameObject parent, string name, float maxValue, float value, bool wholeNumbers)
    {
        Slider sldr = child<Slider>(parent, name);
        sldr.wholeNumbers = wholeNumbers;
        sldr.maxValue = maxValue;
        sldr.value = value;
        return sldr;
    }

    /// <summary>A dropdown showing its choice in a Text child.</summary>
    public static Dropdown dropdown(GameObject parent, string name, params string[] options)
    {
        Dropdown dd = child<Dropdown>(parent, name);
        dd.captionText = text(dd.gameObject, name + "Txt");
        dd.AddOptions(new List<string>(options));
        return dd;
    }

    public static Toggle toggle(GameObject parent, string name, bool isOn)
    {
        Toggle tgl = child<Toggle>(parent, name);
        tgl.isOn = isOn;
        return tgl;
    }
}
