/*
 * Draws an in-game map of the act-two rooms as an overlay that pauses the game. It keeps a set of
 * visited scene names, fed by the split scene manager's SceneChanged event and saved under the
 * "RoomsVisited" persistence entry. A map-button press toggles a panel that starts hidden. Opening
 * it pauses time, pushes a modal UI, reloads the visited set, colours each room image as visited,
 * unvisited or current, moves the player marker onto the current room and fades key icons by their
 * persistence flags; closing restores time and pops the modal. Start must run before Update,
 * because it resolves the services, UI references and Player that everything else uses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using RSG;

/// <summary>
/// All state lives in this single component; nothing is shared across instances except the two
/// static flags.
/// </summary>
public class MapController : MonoBehaviour
{
    /// <summary>
    /// Moved over the current room's image each time the map opens; only its position changes,
    /// never its colour.
    /// </summary>
    private UnityEngine.UI.RawImage playerMarker;
    private Player player;
    /// <summary>
    /// Each room image is found by child object name in Start. The act2Rooms loop finds them again
    /// by scene name, so child names must equal scene names.
    /// </summary>
    private UnityEngine.UI.Image A2R1;
    private UnityEngine.UI.Image A2R2;
    private UnityEngine.UI.Image A2Hub;
    private UnityEngine.UI.Image A2R5R6;
    private UnityEngine.UI.Image A2R9;
    private UnityEngine.UI.Image A2R7;
    private UnityEngine.UI.Image A2R13R18;
    private UnityEngine.UI.Image A2R14;
    private UnityEngine.UI.Image A2R15R16;
    private UnityEngine.UI.Image A2SEOutside;
    private UnityEngine.UI.Image A2EffigyPre;
    private UnityEngine.UI.Image A2R31;

    /// <summary>
    /// The key images are used only to reach the CanvasGroups beneath them.
    /// </summary>
    private UnityEngine.UI.Image A2R5R6Key;
    private UnityEngine.UI.Image A2HubKey;
    private UnityEngine.UI.Image A2R15Key;
    private UnityEngine.UI.Image A2R7Key;
    private UnityEngine.UI.Image A2R16Key;
    /// <summary>
    /// The alpha of these groups shows or hides each key icon and is set by UpdateKeyAlpha.
    /// </summary>
    private UnityEngine.CanvasGroup A2R5R6KeyCanvasGroup;
    private UnityEngine.CanvasGroup A2HubKeyCanvasGroup;
    private UnityEngine.CanvasGroup A2R15KeyCanvasGroup;
    private UnityEngine.CanvasGroup A2R7KeyCanvasGroup;
    private UnityEngine.CanvasGroup A2R16KeyCanvasGroup;

    /// <summary>
    /// Its activeSelf is the only record of whether the map is open.
    /// </summary>
    private GameObject panel; //The Map Panel GameObject

    /// <summary>
    /// Both Start and OnDestroy use this one name, so the command is registered and removed under
    /// the same key.
    /// </summary>
    static private readonly string mapCommandName = "activatemap";

    /// <summary>
    /// Static, so every MapController shares it. ActivateMap sets it to true, and nothing here sets
    /// it back to false.
    /// </summary>
    [SerializeField]
    [Tooltip("Whether or not the map is accessible to the player yet.")]
    public static bool mapAvailable = false;
    /// <summary>
    /// When true, unvisited rooms keep the unvisited colour but get the full currentAndVisitedAlpha
    /// instead of unvisitedAlpha.
    /// </summary>
    public static bool showUnvisitedRooms = false; //Set by the player's BeeSense buff

    /// <summary>
    /// Each name is both a scene name checked against visitedRooms and a child object name. "A2
    /// Effigy Post" is absent, so it only appears through the switch below.
    /// </summary>
    string[] act2Rooms = { "A2R1", "A2R2", "A2 Hub", "A2R5R6", "A2R9", "A2R7", "A2R13R18", "A2R14", "A2R15R16", "A2 SE Outside", "A2 Effigy Pre", "A2R31" }; //Whenever a new room is added late to the game, it will need to be added here.
    /// <summary>
    /// Start and UpdateFromSavedState may swap this for the set returned by persistence, so other
    /// holders of the old instance stop seeing updates.
    /// </summary>
    private HashSet<string> visitedRooms = new HashSet<string>(); //To easily check if a room is already in visistedRooms

    /// <summary>
    /// Returns the live set rather than a copy, so a caller that edits it changes what the map
    /// draws and what gets persisted next.
    /// </summary>
    public HashSet<string> VisitedRooms
    {
        get { return visitedRooms; }
    } //the visitedRooms property of this class, accessible to all scripts that need to reference it


    /// <summary>
    /// Holds the old scene name from the most recent SceneChanged event; it stays null until the
    /// first event arrives.
    /// </summary>
    public string SceneJustVisited { get; private set; }

    /// <summary>
    /// These three services are filled in by App.ResolveDependencies in Start and are null before
    /// that.
    /// </summary>
    [Dependency]
    public IPersistenceManager PersistenceManager { get; set; }
    [Dependency]
    public ISplitSceneManager SplitSceneManager { get; set; }
    [Dependency]
    public IDebugConsole DebugConsole { get; set; }

    void Start()
    {
        // Must come first, because every step below uses one of the three services.
        App.ResolveDependencies(this);

        // Carry on from the rooms visited so far
        HashSet<string> rooms;
        // With no saved entry, the empty set from the field initialiser stays in place.
        if (PersistenceManager.TryGetEntry<HashSet<string>>("RoomsVisited", out rooms))
        {
            visitedRooms = rooms;
        }

        // Subscribe to the SplitSceneManager's SceneChanged event
        SplitSceneManager.SceneChanged += SplitSceneManager_SceneChanged;

        // The handler ignores its arguments and returns the reply text for the console.
        DebugConsole.RegisterCommand(MapController.mapCommandName, (args) =>
        {
            MapController.ActivateMap();
            return "Map activated";
        });

        //assign objects
        playerMarker = Utils.ExpectComponentInChildren<RawImage>(gameObject, "PlayerMarker");
        // Each lookup is by exact child name, so renaming an object in the hierarchy breaks this
        // line.
        A2R1 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R1");
        A2R2 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R2");
        A2Hub = Utils.ExpectComponentInChildren<Image>(gameObject, "A2 Hub");
        A2R5R6 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R5R6");
        A2R9 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R9");
        A2R7 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R7");
        A2R13R18 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R13R18");
        A2R14 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R14");
        A2R15R16 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R15R16");
        A2SEOutside = Utils.ExpectComponentInChildren<Image>(gameObject, "A2 SE Outside");
        A2EffigyPre = Utils.ExpectComponentInChildren<Image>(gameObject, "A2 Effigy Pre");
        A2R31 = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R31");
        A2R5R6Key = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R5R6Key");
        A2HubKey = Utils.ExpectComponentInChildren<Image>(gameObject, "A2HubKey");
        A2R15Key = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R15Key");
        A2R16Key = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R16Key");
        A2R7Key = Utils.ExpectComponentInChildren<Image>(gameObject, "A2R7Key");
        // Each CanvasGroup is searched for under its key image's object, so every key image needs
        // one there.
        A2R5R6KeyCanvasGroup = Utils.ExpectComponentInChildren<CanvasGroup>(A2R5R6Key.gameObject);
        A2HubKeyCanvasGroup = Utils.ExpectComponentInChildren<CanvasGroup>(A2HubKey.gameObject);
        A2R15KeyCanvasGroup = Utils.ExpectComponentInChildren<CanvasGroup>(A2R15Key.gameObject);
        A2R16KeyCanvasGroup = Utils.ExpectComponentInChildren<CanvasGroup>(A2R16Key.gameObject);
        A2R7KeyCanvasGroup = Utils.ExpectComponentInChildren<CanvasGroup>(A2R7Key.gameObject);
        panel = Utils.ExpectObjectInChildren(gameObject, "Map Panel");

        // Starting hidden means the first map-button press opens the map.
        panel.SetActive(false); //make sure it's not visible by default at the start of the game

        // The Player is used only to block toggling while a cinematic is active.
        player = Utils.ExpectComponentInLoadedScenes<Player>();
    }

    /// <summary>
    /// This method is static, so it can be called without an instance. Both the debug command and
    /// outside callers reach it.
    /// </summary>
    public static void ActivateMap()
    {
        //Should be called by an questbook button that will activate the map.
        mapAvailable = true;
    }

    /// <summary>
    /// Undoes both registrations from Start, so the scene manager and console stop calling into a
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        // Unsubscribe from the SplitSceneManager's SceneChanged event
        SplitSceneManager.SceneChanged -= SplitSceneManager_SceneChanged;

        DebugConsole.UnregisterCommand(MapController.mapCommandName);
    }

    /// <summary>
    /// The cast below assumes the event always carries SceneChangedEventArgs; any other args type
    /// throws InvalidCastException.
    /// </summary>
    void SplitSceneManager_SceneChanged(object sender, System.EventArgs e)
    {
        // Get the scene change event args
        SceneChangedEventArgs sceneChangedEventArgs = (SceneChangedEventArgs)e;

        // Track the previous scene
        SceneJustVisited = sceneChangedEventArgs.OldSceneName;

        // If we haven't visited the new scene before, record it as new
        if(!visitedRooms.Contains(sceneChangedEventArgs.NewSceneName))
        {
            // Recording and saving only new rooms means revisiting a scene does not rewrite the
            // persistence entry.
            visitedRooms.Add(sceneChangedEventArgs.NewSceneName);
            // The whole set is stored globally under "RoomsVisited", which Start and
            // UpdateFromSavedState read back.
            PersistenceManager.RecordEntryGlobal("RoomsVisited", visitedRooms);
        }
    }

    /// <summary>
    /// Polls every frame, so a button press is never missed while the map is closed.
    /// </summary>
    void Update()
    {
        UpdateMapActivation();
    }

    /// <summary>
    /// Acts only when all three conditions hold on the frame the button goes down. Pressing while
    /// the map is open closes it through the same branch.
    /// </summary>
    void UpdateMapActivation()
    {
        //If Map is allowed to be seen, button is being pressed, and the Player is not in a cinematic
        if (MapController.mapAvailable && InputManager.Instance.GetMapButtonDown() && !player.CinematicActive)
        {
            //Toggle map on
            bool active = panel.activeSelf;
            // Flipping activeSelf makes the same button both open and close the panel.
            panel.SetActive(!active);

            if (panel.activeSelf)
            {
                // Pushing the modal and setting timeScale to 0 are reversed together in the
                // closing branch. They stay balanced only while this toggle is the sole thing that
                // changes the panel.
                InputManager.Instance.PushModalUI();
                Time.timeScale = 0.0f;

                // Runs before recolouring, so the loop reads the set from persistence rather than
                // the in-memory one.
                UpdateFromSavedState();

                //Give all rooms in the UI the unvisited colour unless the player has visited it
                foreach (string s in act2Rooms)
                {
                    // The image is fetched again on every opening instead of reusing the fields
                    // set in Start.
                    Image room = Utils.ExpectComponentInChildren<Image>(gameObject, s);
                    if (visitedRooms.Contains(s))
                    {
                        // Visited rooms always get full currentAndVisitedAlpha, whatever
                        // showUnvisitedRooms says.
                        SetRoomColour(room, visitedRoomColour, currentAndVisitedAlpha);
                    }
                    else
                    {
                        // With the defaults, an unvisited room gets alpha 0.1, or 1 while
                        // showUnvisitedRooms is set.
                        SetRoomColour(room, unvisitedRoomColour, showUnvisitedRooms ? currentAndVisitedAlpha : unvisitedAlpha);
                    }
                }

                // Runs after the loop, so the current room's colour overwrites the visited colour
                // just given to it.
                switch (SceneManager.GetActiveScene().name)
                {
                    case "A2R1":
                        DifferentiateCurrentRoom(A2R1, A2R1XOffset, A2R1YOffset);
                        break;
                    case "A2R2":
                        DifferentiateCurrentRoom(A2R2, A2R2XOffset, A2R2YOffset);
                        break;
                    case "A2 Hub":
                        DifferentiateCurrentRoom(A2Hub, A2HubXOffset, A2HubYOffset);
                        break;
                    case "A2R5R6":
                        DifferentiateCurrentRoom(A2R5R6, A2R5R6XOffset, A2R5R6YOffset);
                        break;
                    case "A2R9":
                        DifferentiateCurrentRoom(A2R9, A2R9XOffset, A2R9YOffset);
                        break;
                    case "A2R7":
                        DifferentiateCurrentRoom(A2R7, A2R7XOffset, A2R7YOffset);
                        break;
                    case "A2R13R18":
                        DifferentiateCurrentRoom(A2R13R18, A2R13R18XOffset, A2R13R18YOffset);
                        break;
                    case "A2R14":
                        DifferentiateCurrentRoom(A2R14, A2R14XOffset, A2R14YOffset);
                        break;
                    case "A2R15R16":
                        DifferentiateCurrentRoom(A2R15R16, A2R15R16XOffset, A2R15R16YOffset);
                        break;
                    case "A2 SE Outside":
                        DifferentiateCurrentRoom(A2SEOutside, A2SEOutsideXOffset, A2SEOutsideYOffset);
                        break;
                    case "A2 Effigy Pre":
                        DifferentiateCurrentRoom(A2EffigyPre, A2EffigyPreXOffset, A2EffigyPreYOffset);
                        break;
                    // The post-effigy scene reuses the pre-effigy image and offsets, so both
                    // scenes highlight the same map room.
                    case "A2 Effigy Post":
                        DifferentiateCurrentRoom(A2EffigyPre, A2EffigyPreXOffset, A2EffigyPreYOffset);
                        break;
                    case "A2R31":
                        DifferentiateCurrentRoom(A2R31, A2R31XOffset, A2R31YOffset);
                        break;
                    default:
                        // For any other scene the marker sits over the hub using the hub offsets,
                        // and no room is recoloured as current.
                        MoveMarkerToCurrentRoom(A2Hub, A2HubXOffset, A2HubYOffset);
                        break;
                }

                // Key icons are refreshed only when the map opens, so a key picked up while the
                // map is closed shows on the next opening.
                UpdateKeyAlpha(A2R5R6KeyCanvasGroup, A2R5R6KeyFlagName);
                UpdateKeyAlpha(A2HubKeyCanvasGroup, A2HubKeyFlagName);
                UpdateKeyAlpha(A2R15KeyCanvasGroup, A2R15KeyFlagName);
                UpdateKeyAlpha(A2R16KeyCanvasGroup, A2R16KeyFlagName);
                UpdateKeyAlpha(A2R7KeyCanvasGroup, A2R7KeyFlagName);
            }
            else
            {
                // Restores normal time before popping the modal, undoing the opening branch in
                // reverse order.
                Time.timeScale = 1.0f;
                InputManager.Instance.PopModalUI();
            }
        }
    }

    // Update 'visited' rooms from saved state or current state
    void UpdateFromSavedState()
    {
        // Restore from persistence if it exists
        HashSet<string> rooms;
        // The saved set replaces the in-memory one completely.
        if (PersistenceManager.TryGetEntry<HashSet<string>>("RoomsVisited", out rooms))
        {
            visitedRooms = rooms;
        }
        // Otherwise start tracking rooms
        else
        {
            // Mark the current scene as visited. Should only happen when you press to bring up the
            // map on the first scene you enter in the game to allow a test here.
            HashSet<string> newRoomsList = new HashSet<string>();
            // Without a saved entry, only the active scene counts as visited, and any rooms
            // gathered in memory since Start are dropped.
            newRoomsList.Add(SceneManager.GetActiveScene().name);
            visitedRooms = newRoomsList;
        }
    }

    /// <summary>
    /// Combines the marker move with the current-room colour at full currentAndVisitedAlpha.
    /// </summary>
    void DifferentiateCurrentRoom(Image currentRoom, float percentageXOffset, float percentageYOffset)
    {
        MoveMarkerToCurrentRoom(currentRoom, percentageXOffset, percentageYOffset);
        SetRoomColour(currentRoom, currentRoomColour, currentAndVisitedAlpha);
    }

    /// <summary>
    /// Offsets are fractions of the screen size, not pixels. For example, on a 1920×1080 screen, X
    /// 0.05 and Y -0.1 shift the marker by +96 px and -108 px from the room's position.
    /// </summary>
    void MoveMarkerToCurrentRoom(Image currentRoom, float percentageXOffset, float percentageYOffset)
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        float offsetAmountWidth = screenWidth * percentageXOffset;
        float offsetAmountHeight = screenHeight * percentageYOffset;

        //Move the Player arrow to the correct room.
        playerMarker.rectTransform.position = new Vector3(currentRoom.rectTransform.position.x + offsetAmountWidth, currentRoom.rectTransform.position.y + offsetAmountHeight, playerMarker.rectTransform.position.z);
    }

    /// <summary>
    /// Colour goes on the Image, while transparency goes on a CanvasGroup looked up from the room's
    /// object, so the Color's own alpha is left as set.
    /// </summary>
    void SetRoomColour(Image room, Color color, float alpha)
    {
        room.color = color;
        Utils.ExpectComponentInChildren<CanvasGroup>(room.gameObject).alpha = alpha;
    }

    /// <summary>
    /// Only whether the entry exists matters; the stored bool is read but never checked, so an
    /// entry holding false still counts as retrieved.
    /// </summary>
    void UpdateKeyAlpha(CanvasGroup group, string nameOfKeyFlag)
    {
        bool haveKey;
        //try to get the key flag; if it exists, the key has been picked up.
        if (PersistenceManager.TryGetEntry(nameOfKeyFlag, out haveKey))
        {
            // retrievedKeyAlpha defaults to 0, so a picked-up key disappears unless the inspector
            // sets another value.
            SetKeyAlpha(group, retrievedKeyAlpha);
        }
        else
        {
            SetKeyAlpha(group, unretrievedKeyAlpha);
        }
    }

    void SetKeyAlpha(CanvasGroup group, float alpha)
    {
        group.alpha = alpha;
    }

    /// <summary>
    /// Each offset is limited to ±0.2, which is at most a fifth of the screen width or height
    /// either way; at 1920 px wide that is ±384 px.
    /// </summary>
    [Header("Player Marker Offsets")]
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of A2R1's UI image.")]
    private float A2R1XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R1's UI image.")]
    private float A2R1YOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of A2R2's UI image.")]
    private float A2R2XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R2's UI image.")]
    private float A2R2YOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of the A2 Hub's UI image.")]
    private float A2HubXOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of the A2 Hub's UI image.")]
    private float A2HubYOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of the A2R5R6's UI image.")]
    private float A2R5R6XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R5R6's UI image.")]
    private float A2R5R6YOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of the A2R9's UI image.")]
    private float A2R9XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R9's UI image.")]
    private float A2R9YOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of the A2R7's UI image.")]
    private float A2R7XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R7's UI image.")]
    private float A2R7YOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of the A2R13R18's UI image.")]
    private float A2R13R18XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R13R18's UI image.")]
    private float A2R13R18YOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of the A2R14's UI image.")]
    private float A2R14XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R14's UI image.")]
    private float A2R14YOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of the A2R15R16's UI image.")]
    private float A2R15R16XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R15R16's UI image.")]
    private float A2R15R16YOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of A2SEOutside's UI image.")]
    private float A2SEOutsideXOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2SEOutside's UI image.")]
    private float A2SEOutsideYOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of A2EffigyPre's UI image.")]
    private float A2EffigyPreXOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2EffigyPre's UI image.")]
    private float A2EffigyPreYOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset left or right the marker would need to move to be on top of the A2R31's UI image.")]
    private float A2R31XOffset;
    [Range(-0.2f, 0.2f)]
    [SerializeField]
    [Tooltip("The percentage offset up or down the marker would need to move to be on top of A2R31's UI image.")]
    private float A2R31YOffset;

    /// <summary>
    /// Used for visited rooms, the current room, and unvisited rooms while showUnvisitedRooms is
    /// on.
    /// </summary>
    [Header("Room Colours")]
    [SerializeField]
    [Tooltip("The alpha value of the room images once their room has been visited.")]
    private float currentAndVisitedAlpha = 1f;
    /// <summary>
    /// Applied only to unvisited rooms while showUnvisitedRooms is false.
    /// </summary>
    [SerializeField]
    [Tooltip("The alpha value of the room images once their room has been visited.")]
    private float unvisitedAlpha = 0.1f;
    /// <summary>
    /// The three colours below are set on the Image. Their alpha stays at the Color default of 1,
    /// because transparency comes from the CanvasGroup.
    /// </summary>
    [SerializeField]
    [Tooltip("The colour that the current room will be set to.")]
    private Color currentRoomColour = new Color(0.0f, 143.0f / 255.0f, 10.0f / 255.0f);
    [SerializeField]
    [Tooltip("The colour that visited rooms will be set to.")]
    private Color visitedRoomColour = new Color(0.0f, 14.0f / 255.0f, 191.0f / 255.0f);
    [SerializeField]
    [Tooltip("The colour that the unvisited rooms will be set to.")]
    private Color unvisitedRoomColour = new Color(119.0f / 255.0f, 136.0f / 255.0f, 153.0f / 255.0f);

    /// <summary>
    /// These strings are persistence keys checked by UpdateKeyAlpha, so they must match the keys
    /// written when each key is destroyed.
    /// </summary>
    [Header("Key Flags")]
    [SerializeField]
    [Tooltip("The name of the flag for the key in A2R5R6.")]
    private string A2R5R6KeyFlagName = "A2R5R6/Key/Destroyed";
    [SerializeField]
    [Tooltip("The name of the flag for the key in A2R7.")]
    private string A2R7KeyFlagName = "A2R7/Key/Destroyed";
    [SerializeField]
    [Tooltip("The name of the flag for the key in A2 Hub.")]
    private string A2HubKeyFlagName = "A2 Hub/Key/Destroyed";
    /// <summary>
    /// The R15 and R16 keys share the A2R15R16 scene prefix and differ only in their key segment.
    /// </summary>
    [SerializeField]
    [Tooltip("The name of the flag for the key in A2R15.")]
    private string A2R15KeyFlagName = "A2R15R16/Key_15/Destroyed";
    [SerializeField]
    [Tooltip("The name of the flag for the key in A2R16.")]
    private string A2R16KeyFlagName = "A2R15R16/Key_16/Destroyed";
    /// <summary>
    /// With no inspector value this defaults to 0, which hides collected keys completely.
    /// </summary>
    [SerializeField]
    [Tooltip("The value to set the alpha to when the key has been picked up already.")]
    private float retrievedKeyAlpha;
    /// <summary>
    /// Uncollected keys show at full opacity by default.
    /// </summary>
    [SerializeField]
    [Tooltip("The value to set the alpha to when the key has not been picked up already.")]
    private float unretrievedKeyAlpha = 1f;
}
