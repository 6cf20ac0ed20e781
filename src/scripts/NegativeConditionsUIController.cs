using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// The NegativeConditionsUIController controls which image is on top of the negative condition buttons
// Conditions are added by setting the button images to be the right image for that condition
// Conditions are removed by setting the image to 'default' for default 'no condition' sprite

public class NegativeConditionsUIController : MonoBehaviour
{
    //default single panel - represents 0 negative conditions

    private UnityEngine.UI.Image firstNCImage;
    private UnityEngine.UI.Button firstNCButton;
    private UnityEngine.UI.Image secondNCImage;
    private UnityEngine.UI.Button secondNCButton;

    public Sprite defaultSprite;
    public Sprite brokenLegSprite;    
    public Sprite exhaustionSprite;
    public Sprite panicSprite;

    private Image ncText; // The media image has a fading engine black background for the text so it stands out. Fades on demand.
    private bool ncTextFadingIn;
    private float ncTextFadeCurrentAnimTimeLeft;

    [SerializeField]
    private float ncTextFadeInDuration = 0.4f;
    [SerializeField]
    private float ncTextLingerDuration = 2f;
    [SerializeField]
    private float ncTextFadeOutDuration = 0.4f;

    // Sprites for text are separate so they can be changed individually without affecting NC icon states
    public Sprite brokenLegSpriteText;
    public Sprite exhaustionSpriteText;
    public Sprite panicSpriteText;

    private Player player;
    public AudioClip healingSound;
    private AudioSource audioSource;

    /// <summary>
    /// Which condition each of the two slots holds. ShowCondition fills the first free slot and the
    /// heal buttons clear them.
    /// </summary>
    private Player.NegativeCondition firstConditionDisplayed;
    private Player.NegativeCondition secondConditionDisplayed;

    private void Awake()
    {
        //Grab the objects from the UI heirarchy
        GameObject firstConditionButtonInScene = Utils.ExpectObjectInChildren(gameObject, "First Negative Condition");
        GameObject secondConditionButtonInScene = Utils.ExpectObjectInChildren(gameObject, "Second Negative Condition");
        GameObject negativeConditionTextInScene = Utils.ExpectObjectInChildren(gameObject, "Negative Condition Text"); 

        player = Utils.ExpectComponentInLoadedScenes<Player>();

        //Grab the components attached to those objects
        firstNCButton = Utils.ExpectComponent<Button>(firstConditionButtonInScene);
        firstNCImage = Utils.ExpectComponent<Image>(firstConditionButtonInScene);
        secondNCButton = Utils.ExpectComponent<Button>(secondConditionButtonInScene);
        secondNCImage = Utils.ExpectComponent<Image>(secondConditionButtonInScene);
        ncText = Utils.ExpectComponent<Image>(negativeConditionTextInScene);

        // Set text to 0 opacity
        ncText.CrossFadeAlpha(0f, 0.0f, true);

        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        firstNCImage.sprite = defaultSprite;    //negative conditions start with default image (ie red rectangle or green swirly)
        secondNCImage.sprite = defaultSprite;
    }

    void Update()
    {
        // Phases run fade in, linger, then fade out; with the defaults, the text is fully shown
        // 0.4 s after ShowConditionText and starts fading out 2 s later. Time.deltaTime is scaled,
        // so while timeScale is 0 this timer stops, but CrossFadeAlpha runs with ignoreTimeScale
        // true. While paused, the text can finish fading in and then hold until play resumes.
        if (ncTextFadeCurrentAnimTimeLeft > 0)
        {
            ncTextFadeCurrentAnimTimeLeft -= Time.deltaTime;
            if (ncTextFadeCurrentAnimTimeLeft <= 0f)
            {
                if (ncTextFadingIn)
                {
                    // Done fading in, start linger time
                    ncTextFadingIn = false;
                    ncTextFadeCurrentAnimTimeLeft = ncTextLingerDuration;
                }
                else
                {
                    // Done Lingering, start fading out
                    ncTextFadeCurrentAnimTimeLeft = ncTextFadeOutDuration;
                    ncText.CrossFadeAlpha(0f, ncTextFadeOutDuration, true);
                }
            }
        }
    }

    // Called by the player when a new negative condition is added
    public void ShowCondition(Player.NegativeCondition negativeCondition)
    {
        // Set the icons
        if (firstConditionDisplayed == Player.NegativeCondition.None)
        {
            // The first slot is always tried first, so after slot one is healed a new condition
            // lands there even while slot two is filled.
            firstNCImage.sprite = GetSpriteForNegativeConditionIcon(negativeCondition);
            firstConditionDisplayed = negativeCondition;
        }
        else if (secondConditionDisplayed == Player.NegativeCondition.None)
        {
            secondNCImage.sprite = GetSpriteForNegativeConditionIcon(negativeCondition);
            secondConditionDisplayed = negativeCondition;
        }
        else
        {
            // A third condition at once throws, so the player side must keep to two.
            throw new System.ApplicationException("Tried to show a negative condition in the UI but all slots are already taken up.");
        }

        // Runs after the slot is set, so ShowCondition(None) leaves the slot empty and then
        // throws, because None has no text sprite.
        ShowConditionText(negativeCondition);
    }
    void ShowConditionText(Player.NegativeCondition negativeCondition)
    {
        // Choose the text and fade it in
        ncText.sprite = GetSpriteForNegativeConditionText(negativeCondition);
        ncTextFadingIn = true;
        ncTextFadeCurrentAnimTimeLeft = ncTextFadeInDuration;
        ncText.CrossFadeAlpha(1f, ncTextFadeInDuration, true); // We have to fade in with Update() since we start it here
    }

    Sprite GetSpriteForNegativeConditionIcon(Player.NegativeCondition negativeCondition)
    {
        switch (negativeCondition)
        {
            case Player.NegativeCondition.BrokenLeg:
                return brokenLegSprite;
            case Player.NegativeCondition.Exhaustion:
                return exhaustionSprite;
            case Player.NegativeCondition.Panic:
                return panicSprite;
            case Player.NegativeCondition.None:
                return defaultSprite;
        }

        throw new System.ApplicationException("No sprite defined for negative condition " + negativeCondition);
    }

    Sprite GetSpriteForNegativeConditionText(Player.NegativeCondition negativeCondition)
    {
        switch (negativeCondition)
        {
            case Player.NegativeCondition.BrokenLeg:
                return brokenLegSpriteText;
            case Player.NegativeCondition.Exhaustion:
                return exhaustionSpriteText;
            case Player.NegativeCondition.Panic:
                return panicSpriteText;
        }

        throw new System.ApplicationException("No sprite defined for negative condition " + negativeCondition);
    }

    //The 'Heal' button on the NC display calls this method, but what it means functionally
    // is 'remove this NC from the player and therefore from the display'
    public void NCButtonClicked(int buttonNumber)
    {
        //this method is called from the negative condition buttons on the UI
        if (buttonNumber == 0)      //first negative condition button
        {
            //reverse the negative condition in the 'player sheet'
            RemoveCondition(firstConditionDisplayed);

            // RemoveCondition has already run with this slot's value. For an empty slot that is
            // None, and the player is left unchanged.
            firstNCImage.sprite = defaultSprite;
            firstConditionDisplayed = Player.NegativeCondition.None;
        }
        else if (buttonNumber == 1)     //second negative condition button
        {
            RemoveCondition(secondConditionDisplayed);

            secondNCImage.sprite = defaultSprite;
            // Whatever the button number, the menu is closed below and its modal entry popped, so
            // one condition is removed per opening. Numbers other than 0 and 1 remove nothing.
            secondConditionDisplayed = Player.NegativeCondition.None;
        }

        //ignore further controller input (button, arrow etc) on the map
        SetRemovingConditionsEnabled(false);
    }

    // Removes a negative condition from the characters sheet in the player
    // Generall called when the player clicks the 'Heal' button
    void RemoveCondition(Player.NegativeCondition condition)
    {
        //NOTE: this DOESN'T set the negative condition icon back to default, it just DECREMENTS the counter that holds the neg condition in the charactersheet

        //player logic: update communicated players brokenLegCounter
        if (condition == Player.NegativeCondition.BrokenLeg)
        {
            player.RemoveBrokenLeg();
        }
        else if (condition == Player.NegativeCondition.Exhaustion)
        {
            player.RemoveExhaustion();
        }
        else if (condition == Player.NegativeCondition.Panic)
        {
            player.RemovePanic();
        }
    }

    // Toggles the negative conditions menu true or false, allowing remove of conditions and calling pause
    public void SetRemovingConditionsEnabled(bool enabled)
    {
        if (enabled)
        {
            // Each true call pushes one modal entry that only a later false call pops, so calls
            // must pair. A false with no true before it pops an entry this class never pushed.
            InputManager.Instance.PushModalUI();

            //make negative conditions button bank active (ie user input responsive)
            if (secondConditionDisplayed != Player.NegativeCondition.None)
            {
                secondNCButton.interactable = true;
                // The second button is selected first so that the first, when filled, overrides it
                // and takes focus. If both slots are empty, the menu still pauses the game with
                // nothing selectable.
                EventSystem.current.SetSelectedGameObject(secondNCButton.gameObject);
            }

            if (firstConditionDisplayed != Player.NegativeCondition.None)
            {
                firstNCButton.interactable = true;
                EventSystem.current.SetSelectedGameObject(firstNCButton.gameObject);
            }
            
            Time.timeScale = 0.0f; //stops the game.

            //NOTE: we don't worry about 'already active' because this should only be called when the NC controller is at rest
        }
        else
        {
            //'deactivate' both the negative condition buttons until we next want the modal to exist
            firstNCButton.interactable = false;
            secondNCButton.interactable = false;
            Time.timeScale = 1.0f;
            InputManager.Instance.PopModalUI();
        }
    }

    public void PlayHealingSound()
    {
        // Volume is forced to full on every play, overriding whatever was set on this AudioSource
        // before.
        audioSource.volume = 1.0f;
        audioSource.clip = healingSound;
        audioSource.Play();
    }

    public void EnableNegativeConditionsUI()
    {
        // Only the slot images are toggled; buttons, slot state and the condition text are left as
        // they are.
        firstNCImage.enabled = true;
        secondNCImage.enabled = true;
    }

    public void DisableNegativeConditionsUI()
    {
        firstNCImage.enabled = false;
        secondNCImage.enabled = false;
    }

    public void RemoveNegativeConditionSprites()
    {
        // Clears the display only; unlike NCButtonClicked, it calls none of the player's Remove
        // methods.
        firstNCImage.sprite = defaultSprite;
        firstConditionDisplayed = Player.NegativeCondition.None;
        secondNCImage.sprite = defaultSprite;
        secondConditionDisplayed = Player.NegativeCondition.None;
    }
}
