/*
 * Shows a dialogue panel that pages through lines of text. A caller passes a name, portrait and
 * text to SetUpTextBox, which splits the text on newlines, shows the panel, freezes game time and
 * sets the player's cinematic flag. The caller then calls UpdateText each frame to advance one
 * line per interact press. It also calls HideWhenFinished each frame to close the panel once the
 * index runs past the last line. currentLine, textLines, textBoxSetUp and portraitSet carry state
 * between these calls, and HideTextBox resets them so a later setup starts fresh.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI Text Box which can be triggered to appear
/// </summary>
public class TextBox : MonoBehaviour
{
    // Public UI variables
    [HideInInspector]
    public Text characterName;

    [HideInInspector]
    public Text dialogue;

    [HideInInspector]
    public Image characterPortrait;

    /// <summary>
    /// The current dialogue's lines are kept after hiding, so HideWhenFinished depends on
    /// currentLine being reset to 0, not on this array being cleared.
    /// </summary>
    private string[] textLines;
    private int currentLine;

    private GameObject textBox;
    private Player player;

    [SerializeField]
    private AudioClip keyPressSound;
    private AudioSource dialogueAudioSource;

    private bool textBoxSetUp = false;
    /// <summary>
    /// False only while the current dialogue was set up with no portrait, so non-description lines
    /// don't bring back an empty image; HideTextBox sets it back to true.
    /// </summary>
    private bool portraitSet = true;

    /// <summary>
    /// Matched regardless of case, because the line is upper-cased before the comparison; a
    /// matching line loses this prefix and is shown in italics with no name or portrait.
    /// </summary>
    private static readonly string descIdentifierPrefix = "[DESC]";

    void Start()
    {
        textBox = Utils.ExpectObjectInChildren(gameObject, "Underlay");
        characterName = Utils.ExpectComponentInChildren<Text>(gameObject, "Character Name");
        dialogue = Utils.ExpectComponentInChildren<Text>(gameObject, "Dialogue");
        characterPortrait = Utils.ExpectComponentInChildren<Image>(gameObject, "Image");
        player = Utils.ExpectComponentInLoadedScenes<Player>();
        dialogueAudioSource = Utils.ExpectComponent<AudioSource>(gameObject);

        // Make sure TextBox is not initially on screen
        textBox.SetActive(false);
    }

    void Update()
    {
        // Debug Check functionality
        if(Input.GetKeyUp(KeyCode.F5))
        {
            textBox.SetActive(!textBox.activeInHierarchy);
        }
    }

    /// <summary>
    /// Initialise stuff for first line of TextBox
    /// </summary>
    private void ShowTextBox()
    {
        currentLine = 0;
        textBox.SetActive(true);
        player.SetCinematicFlag(true);
        textBoxSetUp = true;
        // A time scale of 0 halts time-based motion while the dialogue is open, but Update still
        // runs, so input for paging is still read.
        Time.timeScale = 0f;
        // Pitch restarts at 1 here, and PlaySound raises it by 0.05 on each advance, so the fourth
        // press plays at 1.2.
        dialogueAudioSource.pitch = 1f;
    }

    /// <summary>
    /// Reset stuff for displaying TextBox again
    /// </summary>
    private void HideTextBox()
    {
        currentLine = 0;
        textBoxSetUp = false;
        textBox.SetActive(false);
        player.SetCinematicFlag(false);
        Time.timeScale = 1f;
        portraitSet = true;
    }

    /// <summary>
    /// Setups the text box with all the correct text
    /// </summary>
    /// <param name="characterName"></param>
    /// <param name="characterPortrait"></param>
    /// <param name="text"></param>
    public void SetUpTextBox(string characterName, Sprite characterPortrait, string text)
    {
        this.characterName.text = characterName;
        if(characterPortrait == null)
        {
            portraitSet = false;
            this.characterPortrait.gameObject.SetActive(false);
        }
        else
        {
            this.characterPortrait.sprite = characterPortrait;
        }

        // Each newline starts a new page; for example "Hi\nBye" gives two entries, and the
        // dialogue finishes after two interact presses.
        textLines = text.Split('\n');
        CheckIfNextLineIsDescription();
        this.dialogue.text = textLines[currentLine];

        ShowTextBox();
    }

    /// <summary>
    /// Setups the text box with the RoyalJelly text
    /// </summary>
    /// <param name="royalJellyBuff">The buff code for determining royal jelly pick up text.</param>
    public void ShowRoyalJellyText(RoyalJelly.RoyalJellyBuffs royalJellyBuff)
    {
        // The trailing newline puts the buff name on a page of its own; in the default case the
        // split leaves an empty second entry.
        string royalJellyMessage = "You eat some of this <i>delicious</i> royal jelly and gain a new power...\n";

        switch(royalJellyBuff)
        {
            case RoyalJelly.RoyalJellyBuffs.Aerodynamic:
            {
                royalJellyMessage += "Aerodynamic!\n" + "You can now move and dodge faster!";
                break;
            }
            case RoyalJelly.RoyalJellyBuffs.Plucky:
            {
                royalJellyMessage += "Plucky!\n" + "Your max health increased. Radical!";
                break;
            }
            case RoyalJelly.RoyalJellyBuffs.Cheerful:
            {
                royalJellyMessage += "Cheerful!\n" + "Your max health increased. Cool beans!";
                break;
            }
            case RoyalJelly.RoyalJellyBuffs.Friendly:
            {
                royalJellyMessage += "Friendly!\n" + "Your max health increased. Friends not included!";
                break;
            }
            case RoyalJelly.RoyalJellyBuffs.BeeSense:
            {
                royalJellyMessage += "Hive Mind!\n" + "You can now see rooms you haven't been to yet! Excellent!";
                break;
            }
            case RoyalJelly.RoyalJellyBuffs.Initiation:
            {
                royalJellyMessage += "Initiation!\n" + "You can take much more damage!\nBe careful of the physical and emotional toll this can have on you!\nSweet!";
                break;
            }
            case RoyalJelly.RoyalJellyBuffs.Metamorphomancy:
            {
                royalJellyMessage += "Metamorphomancy!\n" + "You can swim through honey! Neato!";
                break;
            }
            case RoyalJelly.RoyalJellyBuffs.Bloodthirsty:
            {
                royalJellyMessage += "Bloodthirsty!\n" + "You gain some health from slaughtering innocents! Nice!";
                break;
            }
            default:
            {
                Debug.Log("Royal Jelly: No buff has been allocated to this Royal Jelly!");
                break;
            }
        }

        // An empty name and a null portrait hide the portrait image for this dialogue.
        SetUpTextBox(string.Empty, null, royalJellyMessage);
    }

    /// <summary>
    /// Updates the text box dialogue
    /// </summary>
    public void UpdateText()
    {
        // Presses while no dialogue is set up are ignored. The index may step one past the last
        // line; no text is shown for it, and HideWhenFinished treats that as the end.
        if(InputManager.Instance.GetInteractButtonDown() && textBoxSetUp)
        {
            currentLine++;
            PlaySound();

            if(currentLine <= textLines.Length - 1)
            {
                CheckIfNextLineIsDescription();
                dialogue.text = textLines[currentLine];
            }
        }
    }

    private void CheckIfNextLineIsDescription()
    {
        // Check if next line is DESC and do appropriate stuff
        if(textLines[currentLine].ToUpper().StartsWith(descIdentifierPrefix))
        {
            textLines[currentLine] = textLines[currentLine].Remove(0, descIdentifierPrefix.Length);
            textLines[currentLine] = textLines[currentLine].Insert(0, "<i>");
            // The line is rewritten in place, so "[desc]A cold wind" becomes "<i>A cold wind</i>"
            // as rich text.
            textLines[currentLine] = textLines[currentLine].Insert(textLines[currentLine].Length, "</i>");

            characterName.enabled = false;
            characterPortrait.gameObject.SetActive(false);
        }
        else
        {
            characterName.enabled = true;

            // Don't want to enable the image again if there was a blank image when set up originally
            if(portraitSet)
            {
                characterPortrait.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hide the text box when finished.
    /// </summary>
    /// <param name="destroyWhenFinished">If set to <c>true</c> destroy textbox when finished.</param>
    /// <param name="objectToDestroy">The object to destroy.</param>
    /// <returns></returns>
    public bool HideWhenFinished(bool destroyWhenFinished, GameObject objectToDestroy)
    {
        // True on the frame currentLine passes the end, e.g. 2 for a two-line text; HideTextBox
        // then sets currentLine to 0, so later calls return false until a new setup.
        if(textLines != null && currentLine > textLines.Length - 1)
        {
            HideTextBox();

            if(destroyWhenFinished && objectToDestroy != null)
            {
                Destroy(objectToDestroy);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same end check as HideWhenFinished but destroys nothing; the trigger is activated
    /// with a null argument only on the frame the dialogue closes.
    /// </summary>
    public bool ActivateTriggerWhenFinished(Trigger trigger)
    {
        if(HideWhenFinished(false, null))
        {
            trigger.Activate(null);
            return true;
        }

        return false;
    }

    private void PlaySound()
    {
        dialogueAudioSource.pitch += 0.05f;
        dialogueAudioSource.clip = keyPressSound;
        dialogueAudioSource.Play();
    }

    /// <summary>
    /// Triggers check this before calling SetUpTextBox, so a dialogue that is already showing isn't
    /// restarted.
    /// </summary>
    public bool HasTextBoxBeenSetup()
    {
        return textBoxSetUp;
    }
}
