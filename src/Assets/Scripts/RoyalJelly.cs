/*
 * Gives the player one buff, picked in the inspector, when they come in range, then drives the
 * text box each frame until the end of the dialogue. Update has two parts: a one-time pickup
 * branch guarded by pickedUp, and a per-frame branch that runs on every frame after pickup.
 */
using UnityEngine;

public class RoyalJelly : AbstractPickUp
{

	private TextBox textBox;
	private bool pickedUp, usingThisDialogueTrigger;
    private SceneAudioController sceneAudioController;
    private DestroySelfTrigger destroySelfWhenFinishedTrigger;

    /// <summary>
    /// Selects which Apply...Buff call the pickup branch makes and which text the text box shows.
    /// </summary>
    [SerializeField]
    private RoyalJellyBuffs royalJellyBuff;

    public enum RoyalJellyBuffs
    {
        Aerodynamic,
        Plucky,
        Cheerful,
        Friendly,
        BeeSense,
        Initiation,
        Metamorphomancy,
        Bloodthirsty
    }

	// Use this for initialization
	void Start ()
	{
        // The player field is inherited from AbstractPickUp and is assigned here rather than
        // declared in this class.
        player = Utils.ExpectComponentInLoadedScenes<Player>();
        sceneAudioController = Utils.ExpectComponentInLoadedScenes<SceneAudioController>();
		textBox = Utils.ExpectComponentInLoadedScenes<TextBox> ();
        destroySelfWhenFinishedTrigger = Utils.ExpectComponent<DestroySelfTrigger>(gameObject);
	}

    // Update is called once per frame
    void Update()
    {
        // Setting pickedUp below makes this branch run once, so staying in range does not reapply
        // the buff every frame.
        if (CheckIfInRange() && !pickedUp)
        {
            switch (royalJellyBuff)
            {
                case RoyalJellyBuffs.Aerodynamic:
                    player.ApplyAerodynamicBuff();
                    break;
                case RoyalJellyBuffs.Plucky:
                    player.ApplyPluckyBuff();
                    break;
                case RoyalJellyBuffs.Cheerful:
                    player.ApplyCheerfulBuff();
                    break;
                case RoyalJellyBuffs.Friendly:
                    player.ApplyFriendlyBuff();
                    break;
                case RoyalJellyBuffs.BeeSense:
                    player.ApplyBeeSenseBuff();
                    break;
                case RoyalJellyBuffs.Initiation:
                    player.ApplyInitiationBuff();
                    break;
                case RoyalJellyBuffs.Metamorphomancy:
                    player.ApplyMetamorphomancyBuff();
                    break;
                case RoyalJellyBuffs.Bloodthirsty:
                    player.ApplyBloodthirstyBuff();
                    break;
                default:
                    Debug.Log("Royal Jelly: No buff has been allocated to this Royal Jelly!");
                    break;
            }
            

            textBox.ShowRoyalJellyText(royalJellyBuff);
            // The flag is set through a zero-delay coroutine instead of inline, so UpdateText is
            // skipped until that callback has run.
            StartCoroutine(Utils.DoAfterSeconds(0.0f, () =>
            {
                usingThisDialogueTrigger = true;
            }));
            pickedUp = true;
            sceneAudioController.PlayChimeSound();
        }
        if(pickedUp)
        {
            if (usingThisDialogueTrigger)
            {
                textBox.UpdateText();
            }
            // This is called on every frame after pickup, even before usingThisDialogueTrigger
            // becomes true.
            textBox.ActivateTriggerWhenFinished(destroySelfWhenFinishedTrigger);
        }
    }
}
