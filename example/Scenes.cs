/*
 * Builds every scene in code instead of loading scene files. Each builder creates GameObjects,
 * adds the game's components, and sets their private serialized fields by name through
 * Host.SetField. RegisterAll binds each scene name and build index to its builder on Host, so
 * SceneManager.LoadScene runs the matching builder. Shared holds what persists across rooms: the
 * player, camera, managers and UI. The rooms hold only a floor, spawn points, doorways and lights.
 * Boot loads Shared alone and steps frames until the active scene is the first room, so something
 * Shared builds has to bring that room in.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The game's scenes, built the way the engine would load them: GameObjects holding the game's real
/// components, with the child names and serialized fields the scene files would give them.
/// Build indices: 0 Opening, 1 MainMenu, 2 Shared, 3 A2R1 (the first room), 4 A2R2, 5 PrototypeEndScene (the
/// closing credits).
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Host.Step advances this much game time per frame, so StepUntil's default cap of 300 frames
    /// is 10 seconds.
    /// </summary>
    public const float Frame = 1f / 30f;
    /// <summary>
    /// These names and indices must match the ones passed to Host.RegisterScene below and the room
    /// names the doorways switch to; FirstRoomIndex also goes into the LoadingScreen.
    /// </summary>
    public const string FirstRoom = "A2R1", SecondRoom = "A2R2";
    public const int FirstRoomIndex = 3, SecondRoomIndex = 4;

    /// <summary>Registers every scene; the extra actions add objects to the two rooms when they load.</summary>
    public static void RegisterAll(Action firstRoomExtras = null, Action secondRoomExtras = null)
    {
        Host.RegisterScene("Opening", 0, Opening);
        Host.RegisterScene("MainMenu", 1, MainMenu);
        // Uses SplitSceneManager's own constant so the registered name is the one it loads by.
        Host.RegisterScene(SplitSceneManager.sharedSceneName, 2, Shared);
        // The lambda closes over the extras, so the same action runs each time this room is built.
        Host.RegisterScene(FirstRoom, FirstRoomIndex, () => Room1(firstRoomExtras));
        Host.RegisterScene(SecondRoom, SecondRoomIndex, () => Room2(secondRoomExtras));
        Host.RegisterScene("PrototypeEndScene", 5, Closing);
    }

    /// <summary>For tests: a fresh engine, Shared loaded alone, frames stepped until the first room is in.</summary>
    public static void Boot(Action firstRoomExtras = null, Action secondRoomExtras = null)
    {
        Host.Reset();
        RegisterAll(firstRoomExtras, secondRoomExtras);
        SceneManager.LoadScene(SplitSceneManager.sharedSceneName);
        // The returned flag is not checked, so Boot also returns if the room has not arrived
        // within StepUntil's default 300 frames.
        StepUntil(() => SceneManager.GetActiveScene().name == FirstRoom);
    }

    /// <summary>Steps frames until the condition holds (at most maxFrames); returns whether it held.</summary>
    public static bool StepUntil(Func<bool> condition, int maxFrames = 300)
    {
        // The condition is tested before each step, so no frame is stepped if it already holds.
        // For example, if it turns true after three steps, the loop exits at i = 3 with exactly
        // three frames stepped.
        for (int i = 0; i < maxFrames && !condition(); i++)
        {
            Host.Step(Frame);
        }
        // Re-tested after the loop, so a condition that first holds after the last allowed frame
        // still returns true.
        return condition();
    }

    // ---- the scenes ----

    public static void Opening()
    {
        AddManagers();
        var canvas = Obj("Opening Canvas");
        // Logos and the question start fully transparent; Program only prints a text once its
        // alpha reaches 1, so the question shows up in output only after it has faded in.
        Child(canvas, "Renveto Logo").AddComponent<Image>().color = new Color(1, 1, 1, 0);
        Child(canvas, "Game Logo").AddComponent<Image>().color = new Color(1, 1, 1, 0);
        var question = Child(canvas, "Text").AddComponent<Text>();
        question.text = "Do you want to keep dreaming?";
        question.color = new Color(1, 1, 1, 0);
        var buttons = Child(canvas, "Buttons");
        // The buttons start invisible and not interactable.
        buttons.AddComponent<CanvasGroup>().alpha = 0;
        var yes = Child(buttons, "Yes Button").AddComponent<Button>();
        var no = Child(buttons, "No Button").AddComponent<Button>();
        yes.interactable = no.interactable = false;
        var opening = canvas.AddComponent<OpeningController>();
        // Wired in code the way the scene file would wire the button events.
        yes.onClick.AddListener(opening.YesClicked);
        no.onClick.AddListener(opening.NoClicked);
        opening.fadeInClip = new AudioClip("Opening Theme");
        // Shorter than the game's 3 s fades, so that a run takes seconds.
        foreach (var field in new[] { "fadeInDuration", "logoShowDuration", "fadeOutDuration", "interActionWaitDuration", "textHideDuration" })
        {
            // Each string must match a private field name on OpeningController exactly.
            Host.SetField(opening, field, 0.5f);
        }
        Host.SetField(opening, "fadeOutSpeed", 1f);
    }

    /// <summary>The main menu: Play (selected first) and Exit buttons.</summary>
    public static void MainMenu()
    {
        // The EventSystem is kept so Play can be made the first selected object below.
        var events = AddManagers();
        var menu = Obj("Main Menu");
        var play = Child(menu, "Play button").AddComponent<Button>();
        var exit = Child(menu, "Exit button").AddComponent<Button>();
        var mainMenu = menu.AddComponent<MainMenu>();
        play.onClick.AddListener(mainMenu.PlayClicked);
        exit.onClick.AddListener(mainMenu.ExitClicked);
        // With Play selected, a Submit press acts on it without the mouse.
        events.firstSelectedGameObject = play.gameObject;
    }

    /// <summary>The closing credits (EndGameTrigger's PrototypeEndScene), three credits, the notice second.</summary>
    public static void Closing()
    {
        AddManagers();
        var canvas = Obj("Closing Canvas");
        Child(canvas, "Game Logo").AddComponent<Image>().color = new Color(1, 1, 1, 0);
        foreach (var line in new[] { "Member Name", "Member Position", "Member Email", "Member Social Media" })
        {
            // Four credit text children, each transparent to start.
            Child(canvas, line).AddComponent<Text>().color = new Color(1, 1, 1, 0);
        }
        var notice = Child(canvas, "Open Source Credits");
        Child(notice, "Notice").AddComponent<Text>().text = "Uses RSG.Promise (MIT)";
        // Deactivated, so Program's text scan skips the notice until it is activated.
        notice.SetActive(false);
        var closing = canvas.AddComponent<ClosingController>();
        // CreditContent is a non-public nested type, so it is reached through reflection and
        // created with Activator; its name and position fields are set the same way.
        var contentType = typeof(ClosingController).GetNestedType("CreditContent", System.Reflection.BindingFlags.NonPublic);
        var credits = new System.Collections.Generic.List<object>();
        foreach (var member in new[] { "Ann", "Bob", "Cy" })
        {
            var content = Activator.CreateInstance(contentType);
            Host.SetField(content, "name", member);
            Host.SetField(content, "position", "Developer");
            credits.Add(content);
        }
        Host.SetField(closing, "creditInformation", credits);
        // The controller gets the notice's transform, not the inactive object itself.
        Host.SetField(closing, "openSourceCredits", notice.transform);
        Host.SetField(closing, "openSourceNoticePosition", 1);
        closing.fadeInClip = new AudioClip("Closing Theme");
        // Shorter than the game's fades and waits, so that a run takes seconds.
        foreach (var field in new[] { "imageFadeOutDuration", "textFadeOutDuration", "logoShowDuration", "creditShowDuration", "firstCreditWaitTime" })
        {
            Host.SetField(closing, field, 0.5f);
        }
        Host.SetField(closing, "fadeOutSpeed", 1f);
    }

    public static void Shared()
    {
        // The returned player object is handed to the spotlight below.
        var player = AddPlayer();
        AddCamera();
        AddManagers();
        var dynamicSpawner = Obj("Dynamic Spawner");
        // The NavMeshAgent goes on the same object before the spawner controller is added.
        dynamicSpawner.AddComponent<NavMeshAgent>();
        dynamicSpawner.AddComponent<DynamicSpawnerController>();
        var spotlight = Obj("Player Spotlight").AddComponent<SpotlightController>();
        spotlight.spotlight = Child(spotlight.gameObject, "Spotlight");
        spotlight.player = player;
        spotlight.initialSpotlightYOffset = 10;
        AddUI();
    }

    public static void Room1(Action extras = null)
    {
        AddFloor();
        AddSpawnPoint(PlayerSpawnPoint.defaultName, Vector3.zero);
        // Arrival point when coming back from A2R2. The doorway at z = 10 is 1 deep and spans z
        // 9.5 to 10.5, so arriving at z = 6 leaves the player 3.5 short of its trigger.
        AddSpawnPoint("From A2R2", new Vector3(0, 0, 6));
        // Leads to A2R2's "From A2R1" point, which Room2 places at z = -6, four units in from its
        // own doorway at z = -10.
        AddSceneSwitch(SecondRoom, "From A2R1", new Vector3(0, 0, 10));
        AddLight(new Vector3(4, 2, 0));
        // Extras run last, after the room's own objects exist.
        extras?.Invoke();
    }

    public static void Room2(Action extras = null)
    {
        AddFloor();
        AddSpawnPoint(PlayerSpawnPoint.defaultName, Vector3.zero);
        AddSpawnPoint("From A2R1", new Vector3(0, 0, -6));
        AddSceneSwitch(FirstRoom, "From A2R2", new Vector3(0, 0, -10));
        extras?.Invoke();
    }

    // ---- parts of scenes, for the builders above and for tests ----

    public static GameObject Obj(string name, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go;
    }

    public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
    {
        var go = new GameObject(name);
        // Parenting with worldPositionStays false, then setting localPosition, places the child
        // relative to its parent.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>InputManager, SceneAudioController (with its music source and chime) and the EventSystem: every
    /// scene that plays has them.</summary>
    public static EventSystem AddManagers()
    {
        Obj("Input Manager").AddComponent<InputManager>();
        var audio = Obj("Scene Audio");
        // The AudioSource must exist before SceneAudioController is added, because its Awake takes
        // the first and last AudioSource on the object. With only this one, music and chime share
        // it.
        audio.AddComponent<AudioSource>();
        Host.SetField(audio.AddComponent<SceneAudioController>(), "chimeSound", new AudioClip("chime"));
        // Returned so a caller such as MainMenu can set the first selected object.
        return Obj("EventSystem").AddComponent<EventSystem>();
    }

    public static GameObject AddPlayer()
    {
        var player = Obj("Player");
        player.tag = "Player";
        // The layer is looked up by name, so a project with no "player" layer gives the value
        // NameToLayer returns for unknown names.
        player.layer = LayerMask.NameToLayer("player");
        var body = player.AddComponent<Rigidbody>();
        body.mass = 10;
        body.drag = 5;
        player.AddComponent<Animator>();
        var capsule = player.AddComponent<CapsuleCollider>();
        // Center y = 1 with height 2 makes the capsule span y 0 to 2, so a player at the origin
        // stands on the floor's top at y = 0.
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.5f;
        capsule.height = 2;
        player.AddComponent<AudioSource>();
        var orbit = player.AddComponent<CellLightOrbit>();
        Host.SetField(orbit, "lightSatellite", Child(player, "Cell Light"));
        Host.SetField(orbit, "lerpMultiplier", 0.01f);
        // Player is added last, when the Rigidbody, Animator, collider, AudioSource and
        // CellLightOrbit are already on the object.
        player.AddComponent<Player>();
        return player;
    }

    public static GameObject AddCamera()
    {
        // From (0, 20, -20), LookAt(Vector3.zero) below tilts the camera 45 degrees down;
        // followDirection (0, 1, -1) points along that same offset.
        var camera = Obj("Main Camera", new Vector3(0, 20, -20));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().fieldOfView = 30;
        camera.AddComponent<AudioSource>();
        camera.AddComponent<TiltShift>();
        camera.AddComponent<Fisheye>();
        camera.AddComponent<VignetteAndChromaticAberration>();
        camera.AddComponent<Bloom>();
        Host.SetField(camera.AddComponent<CameraFade>(), "cameraFadeShader", new Shader("Custom/CameraFade"));
        camera.AddComponent<Antialiasing>();
        Host.SetField(camera.AddComponent<CameraController>(), "followDirection", new Vector3(0, 1, -1));
        camera.transform.LookAt(Vector3.zero);
        return camera;
    }

    public static GameObject AddUI()
    {
        var canvas = Obj("Canvas");

        var hp = Child(canvas, "Player HP");
        var hpSliderObject = Child(hp, "HP Slider");
        // A RectTransform is added to the slider object before the Slider.
        hpSliderObject.AddComponent<RectTransform>();
        var hpSlider = hpSliderObject.AddComponent<Slider>();
        hpSlider.maxValue = 100; // the player's starting hit points, as set in the scene
        Child(hpSlider.gameObject, "Fill").AddComponent<Image>();
        var hpUI = hp.AddComponent<PlayerHitPointsUI>();
        Host.SetField(hpUI, "greenYellowColorThreshold", 0.5f);
        Host.SetField(hpUI, "redColorThreshold", 0.25f);

        var boss = Child(canvas, "Boss HP");
        var bossSlider = Child(boss, "Boss HP Slider").AddComponent<Slider>();
        // Both boss bar images start disabled, so the boss bar is not drawn.
        Child(bossSlider.gameObject, "Empty").AddComponent<Image>().enabled = false;
        Child(bossSlider.gameObject, "Fill").AddComponent<Image>().enabled = false;
        var bossUI = boss.AddComponent<BossHitPointsUI>();
        Host.SetField(bossUI, "greenYellowColorThreshold", 0.5f);
        Host.SetField(bossUI, "redColorThreshold", 0.25f);

        var keys = Child(canvas, "Key Counter");
        keys.AddComponent<Image>().sprite = new Sprite("key");
        Child(keys, "Count").AddComponent<Text>();
        keys.AddComponent<KeyUIController>();

        var map = Child(canvas, "Map");
        var panel = Child(map, "Map Panel");
        panel.AddComponent<Image>();
        // The first two names are the two room scene names registered above; each image child is
        // found by name.
        foreach (var room in new[] { "A2R1", "A2R2", "A2 Hub", "A2R5R6", "A2R9", "A2R7", "A2R13R18", "A2R14", "A2R15R16",
            "A2 SE Outside", "A2 Effigy Pre", "A2R31", "A2R5R6Key", "A2HubKey", "A2R15Key", "A2R16Key", "A2R7Key" })
        {
            var image = Child(panel, room);
            image.AddComponent<Image>().sprite = new Sprite(room);
            image.AddComponent<CanvasGroup>();
        }
        Child(panel, "PlayerMarker").AddComponent<RawImage>();
        map.AddComponent<MapController>();

        var textBox = Child(canvas, "Text Box");
        var underlay = Child(textBox, "Underlay");
        underlay.AddComponent<Image>();
        Child(underlay, "Character Name").AddComponent<Text>();
        Child(underlay, "Dialogue").AddComponent<Text>();
        Child(underlay, "Image").AddComponent<Image>();
        textBox.AddComponent<AudioSource>();
        Host.SetField(textBox.AddComponent<TextBox>(), "keyPressSound", new AudioClip("key press"));

        var conditions = Child(canvas, "Negative Conditions");
        // These two buttons are the first two children of "Negative Conditions", so GetChild(0)
        // and GetChild(1) below reach them. The text image is added after them at index 2; adding
        // a child before them would shift the indices.
        foreach (var slot in new[] { "First Negative Condition", "Second Negative Condition" })
        {
            var button = Child(conditions, slot);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
        }
        Child(conditions, "Negative Condition Text").AddComponent<Image>();
        conditions.AddComponent<AudioSource>();
        var ncUI = conditions.AddComponent<NegativeConditionsUIController>();
        ncUI.defaultSprite = new Sprite("no condition");
        ncUI.brokenLegSprite = new Sprite("broken leg");
        ncUI.exhaustionSprite = new Sprite("exhaustion");
        ncUI.panicSprite = new Sprite("panic");
        ncUI.brokenLegSpriteText = new Sprite("broken leg text");
        ncUI.exhaustionSpriteText = new Sprite("exhaustion text");
        ncUI.panicSpriteText = new Sprite("panic text");
        ncUI.healingSound = new AudioClip("healing");
        for (int i = 0; i < 2; i++)
        {
            // A copy per pass, because C# for-loop closures share the loop variable. Without the
            // copy, both buttons would call NCButtonClicked(2).
            int slot = i;
            var button = conditions.transform.GetChild(i).GetComponent<Button>();
            button.interactable = false;
            button.onClick.AddListener(() => ncUI.NCButtonClicked(slot));
        }

        var loading = Child(canvas, "Loading Screen");
        Child(loading, "Loading Bar").AddComponent<Slider>();
        // Passes build index 3, the first room.
        Host.SetField(loading.AddComponent<LoadingScreen>(), "firstRoomBuildIndex", FirstRoomIndex);
        return canvas;
    }

    /// <summary>A flat walkable floor, 40 x 40, its top at y = 0.</summary>
    public static GameObject AddFloor()
    {
        // The box is 1 high centered at y = -0.5, so its top is y = 0, and it spans -20 to 20 on x
        // and z, under every spawn point and doorway the rooms place.
        var floor = Obj("Floor", new Vector3(0, -0.5f, 0));
        floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        return floor;
    }

    public static PlayerSpawnPoint AddSpawnPoint(string name, Vector3 position)
    {
        var spawn = Obj("Spawn " + name, position).AddComponent<PlayerSpawnPoint>();
        // The object is named "Spawn From A2R1", but the serialized name field holds the bare
        // "From A2R1", the same string AddSceneSwitch takes as spawnPointName.
        Host.SetField(spawn, "name", name);
        return spawn;
    }

    /// <summary>A doorway: walking into it switches to the scene, at the named spawn point.</summary>
    public static SwitchSceneOnCollision AddSceneSwitch(string sceneName, string spawnPointName, Vector3 position)
    {
        var door = Obj("To " + sceneName, position);
        var box = door.AddComponent<BoxCollider>();
        // A 4 x 4 x 1 trigger, so the player passes through it while the collision callbacks fire.
        box.isTrigger = true;
        box.size = new Vector3(4, 4, 1);
        var sw = door.AddComponent<SwitchSceneOnCollision>();
        Host.SetField(sw, "sceneName", sceneName);
        Host.SetField(sw, "spawnPointName", spawnPointName);
        return sw;
    }

    /// <summary>An environment light (tag "Light") the player's cell light orbits toward.</summary>
    public static GameObject AddLight(Vector3 position)
    {
        var light = Obj("Point Light", position);
        light.tag = "Light";
        return light;
    }
}
