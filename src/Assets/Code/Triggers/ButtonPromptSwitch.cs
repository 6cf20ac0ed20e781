/*
 * Lets the player fire the switch by pressing interact inside its trigger volume, with a prompt
 * sprite that matches the current control scheme. Entering shows the prompt if the switch is
 * enabled. A press hides the prompt and activates the switch, and a delayed callback re-arms the
 * press and shows the prompt again. Leaving hides the prompt and re-arms at once.
 */
using UnityEngine;

public class ButtonPromptSwitch : AbstractSwitch
{
    private bool playerWithinTriggerArea = false;
    private bool alreadyTriggered = false;

    [Header("Sprites")]
    [SerializeField]
    private Sprite mouseAndKeyboardSprite;
    [SerializeField]
    private Sprite xboxControllerSprite;
    private SpriteRenderer promptSprite;

    [SerializeField]
    private float timeUntilPromptReappears = 1.0f;

    private void Awake()
    {
        promptSprite = Utils.ExpectComponentInChildren<SpriteRenderer>(gameObject);
    }
    void Update()
    {
        if (playerWithinTriggerArea)
        {
            if (InputManager.Instance.GetInteractButtonDown() && !alreadyTriggered)
            {
                // Blocks further presses until the delay ends; with the default of 1.0, a second
                // press within a second is ignored.
                alreadyTriggered = true;
                promptSprite.enabled = false;
                Activate();
                StartCoroutine(Utils.DoAfterSeconds(timeUntilPromptReappears, () =>
                {
                    alreadyTriggered = false;
                    // The prompt stays hidden if a one-shot switch has been used up or the player
                    // has left.
                    if(Enabled && playerWithinTriggerArea)
                    {
                        promptSprite.enabled = true;
                    }
                }));
            }
        }

        UpdateSprites();
    }

    private void OnTriggerEnter(Collider collider)
    {
        Player player = collider.GetComponent<Player>();

        if (player != null)
        {
            if (Enabled)
            {
                promptSprite.enabled = true;
            }
            playerWithinTriggerArea = true;
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        Player player = collider.GetComponent<Player>();

        if (player != null)
        {
            promptSprite.enabled = false;
            playerWithinTriggerArea = false;
            // Leaving resets the guard, so re-entering allows a press before a pending callback
            // has run.
            alreadyTriggered = false;
        }
    }

    private void UpdateSprites()
    {
        switch (InputManager.Instance.CurrentControlScheme)
        {
            case InputManager.ControlScheme.MouseAndKeyboard:
                promptSprite.sprite = mouseAndKeyboardSprite;
                break;
            case InputManager.ControlScheme.XboxController:
                promptSprite.sprite = xboxControllerSprite;
                break;
        }
    }
}
