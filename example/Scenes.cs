// What the two scenes and the level prefabs would hold in the Unity editor, built in code and
// registered with the engine stand-in by build index: 0 the menu, 1 the game.
using System;
using System.Collections.Generic;
using System.Reflection;
using ElvoDex;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Layer numbers; the masks below use their bits, e.g. 1 &lt;&lt; 8 = 256 for crates.
    /// </summary>
    public const int BasketLayer = 8, TrayLayer = 9, ItemLayer = 10;

    // The scene's panels, buttons (with what a click on them calls) and locks, by name.
    public static readonly Dictionary<string, (GameObject gameObject, Action onClick)> ui = new Dictionary<string, (GameObject, Action)>();

    /// <summary>
    /// The keys are build indices: Host.Load(0) builds the menu, and SceneManager.LoadScene(1)
    /// makes the current frame end by building the game scene.
    /// </summary>
    public static void Register()
    {
        Host.scenes[0] = Menu;
        Host.scenes[1] = Game;
    }

    private static void Menu()
    {
        // The ui dictionary is static and outlives a scene load, so entries from the last scene,
        // whose objects are destroyed, are dropped first.
        ui.Clear();
        New("Main Camera").AddComponent<Camera>();
        LevelManager levelManager = New("LevelManager").AddComponent<LevelManager>();
        // The one menu level sits under an inactive holder, so it is not active in the hierarchy
        // itself.
        Serialize(levelManager, ("levelsParent", levelManager.transform), ("levels", new[] { New("menu backdrop", New("prefabs", active: false)) }));
        MainManager menu = New("MainManager").AddComponent<MainManager>();
        menu._main = Ui("main panel");
        menu._level = Ui("level panel");
        Ui("start", menu._main, menu.OnCLickStart);
        Ui("exit", menu._main, menu.OnCLickExitGame);
        // More, privacy and contact start hidden and stay so until something activates them.
        menu._More = Ui("more", menu._main, menu.OnCLickMoreGame, false);
        menu._Privacy = Ui("privacy", menu._main, menu.OnCLickPrivacy, false);
        menu._Conncet = Ui("contact", menu._main, menu.OnCLickConnect, false);
        Ui("back", menu._level, menu.OnClickBack);
        for (int i = 0; i < 6; i++)
        {
            // A fresh copy on each pass: the lambda would otherwise capture the single loop
            // variable, and every button would pass 6.
            int level = i;
            Ui("level " + (i + 1), menu._level, () => menu.OnClickLevel(level));
        }
        // Levels 7 and 8 pass indices 6 and 7 to a handler of their own; each lock is a child of
        // its level button, so hiding the button hides the lock too.
        menu.level7 = Ui("level 7", menu._level, () => menu.OnClickLevel7Or8(6));
        menu.level8 = Ui("level 8", menu._level, () => menu.OnClickLevel7Or8(7));
        Ui("lock 7", menu.level7);
        Ui("lock 8", menu.level8);
    }

    private static void Game()
    {
        ui.Clear();
        GameObject camera = New("Main Camera", null, 0, 12, -8);
        camera.transform.rotation = Quaternion.Euler(40, 0, 0);
        camera.AddComponent<Camera>();
        New("Sky").AddComponent<Sky>().target = camera.transform;
        New("PlusOneParticleSystem").AddComponent<PlusOneParticleSystem>().plusOneParticleSystem = New("plus one particles").AddComponent<ParticleSystem>();
        // Behaviours under this inactive holder are never woken or updated; only a copy placed
        // under an active parent wakes and runs.
        GameObject prefabs = New("level prefabs", active: false);
        // Every crate mesh and the raycaster share these materials; Instantiate remaps only
        // objects inside the copied tree, so copied crates still hold these same two.
        Material transparent = new Material("transparent plastic"), handles = new Material("handles");
        // Level A has 2 crates and trays of four 1-wide and two 3-wide items; level B has 3 crates
        // and adds a tray of two 1-wide items.
        Serialize(New("LevelManager").AddComponent<LevelManager>(), ("levelsParent", New("levels").transform), ("levels", new[]
        {
            Level(prefabs, "level A", 2, transparent, handles, Tray(4, 1), Tray(2, 3)),
            Level(prefabs, "level B", 3, transparent, handles, Tray(3, 1), Tray(2, 3), Tray(2, 1))
        }));
        GameManager gameManager = New("GameManager").AddComponent<GameManager>();
        GameObject levelCompletePanel = Ui("level complete panel");
        // The panel is registered as a ui entry, and UIManager's Awake hides it.
        UIManager uiManager = Serialize(New("UIManager").AddComponent<UIManager>(), ("levelCompletePanel", levelCompletePanel), ("progressBar", New("progress bar").AddComponent<Slider>()));
        Ui("next", levelCompletePanel, uiManager.NextButtonCallback);
        // These three buttons are top-level and start hidden.
        Serialize(New("UIAdapter").AddComponent<UIAdapter>(),
            ("validateBasketButton", Ui("validate", null, gameManager.ValidateBasketButtonCallback, false)),
            ("removePlaceableObjectButton", Ui("remove", null, gameManager.RemovePlaceableObjectButtonCallback, false)),
            ("nextLevelButton", Ui("next level", null, uiManager.NextLevelButtonCallback, false)));
        GameObject target = New("basket in use target", null, 0, 0, 5);
        target.transform.localRotation = Quaternion.Euler(-20, 0, 0);
        Serialize(New("ObjectRaycaster").AddComponent<ObjectRaycaster>(), ("basketMask", (LayerMask)(1 << BasketLayer)), ("placeableObjectsMask", (LayerMask)(1 << ItemLayer)),
            ("basketInUseTargetTransform", target.transform), ("basketHandlesMaterial", handles), ("transparentPlasticMaterial", transparent), ("opaquePlasticMaterial", new Material("opaque plastic")));
    }

    // A shelf of crates (4 by 2 cells, 2 high) and the strip of trays at the world origin.
    private static GameObject Level(GameObject prefabs, string name, int crates, Material transparent, Material handles, params Vector3Int[][] trays)
    {
        GameObject level = New(name, prefabs);
        for (int i = 0; i < crates; i++)
        {
            // Crates are spaced 5 apart and centred on x 0: two sit at -2.5 and 2.5, three at -5,
            // 0 and 5, all at y 2 and z 16.
            GameObject crate = New("crate " + (i + 1), level, (i - (crates - 1) / 2f) * 5, 2, 16);
            crate.layer = BasketLayer;
            // A 4 by 2 by 2 box lifted 1 up spans y 0 to 2 locally, matching 4 by 2 cells of size
            // 1 stacked 2 high.
            BoxCollider inside = crate.AddComponent<BoxCollider>();
            inside.center = new Vector3(0, 1, 0);
            inside.size = new Vector3(4, 2, 2);
            // Made before the items holder, so it is child 0, which Program.Show reads.
            New("crate mesh", crate).AddComponent<MeshRenderer>().materials = new[] { transparent, handles };
            Serialize(crate.AddComponent<Basket>(), ("width", 4), ("height", 2), ("maxHeight", 2), ("size", 1f), ("placeableObjectsParent", New("crate items", crate).transform));
        }
        GameObject strip = New("trays", level);
        Serialize(strip.AddComponent<PlaceableObjectsBasketsParent>(), ("sensitivity", 20f), ("clickDetectionThreshold", 0.2f), ("placeableObjectsBasketMask", (LayerMask)(1 << TrayLayer)));
        for (int t = 0; t < trays.Length; t++)
        {
            GameObject tray = New("tray " + (t + 1), strip);
            tray.transform.localRotation = Quaternion.Euler(-10, 0, 0);
            tray.layer = TrayLayer;
            tray.AddComponent<BoxCollider>().size = new Vector3(4, 0.5f, 3);
            GameObject items = New("tray items", tray);
            Serialize(tray.AddComponent<PlaceableObjectsBasket>(), ("placeableObjectsParent", items.transform));
            for (int k = 0; k < trays[t].Length; k++)
            {
                // Items are spaced 1 apart and centred on the tray: four sit at x -1.5, -0.5, 0.5
                // and 1.5, all 0.75 up.
                GameObject item = New($"item {t + 1}.{k + 1}", items, k - (trays[t].Length - 1) / 2f, 0.75f, 0);
                item.layer = ItemLayer;
                // The collider matches the item's size, so a Tray(2, 3) item is 3 by 1 by 1.
                item.AddComponent<BoxCollider>().size = trays[t][k];
                Serialize(item.AddComponent<PlaceableObject>(), ("size", trays[t][k]));
            }
        }
        return level;
    }

    /// <summary>
    /// new int[count] only gives the length: Tray(4, 1) is four sizes of (1, 1, 1).
    /// </summary>
    private static Vector3Int[] Tray(int count, int width) => Array.ConvertAll(new int[count], _ => new Vector3Int(width, 1, 1));

    private static GameObject New(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var g = new GameObject(name);
        // The local pose set next overwrites whatever SetParent kept, so x, y and z are relative
        // to the parent.
        g.transform.SetParent(parent?.transform);
        g.transform.localPosition = new Vector3(x, y, z);
        g.transform.localRotation = Quaternion.identity;
        g.SetActive(active);
        return g;
    }

    private static GameObject Ui(string name, GameObject parent = null, Action onClick = null, bool active = true)
    {
        GameObject g = New(name, parent, active: active);
        // A repeated name replaces the earlier entry.
        ui[name] = (g, onClick);
        return g;
    }

    // Sets fields the way the scene loader sets [SerializeField] ones.
    private static T Serialize<T>(T component, params (string field, object value)[] fields)
    {
        // T is the static type passed, so its own fields are found whether public or not; an
        // unknown name makes GetField return null and SetValue throw, and a value of the wrong
        // type throws too.
        foreach (var (field, value) in fields) typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}
