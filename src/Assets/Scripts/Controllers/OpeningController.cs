/*
 * Runs the opening screen as one timed sequence. Two logos fade in, hold and fade out in turn, and
 * then a line of text and a yes/no button pair fade in and wait for a choice. After the choice the
 * text is swapped for a reply, shown and faded away, and the next scene loads once the music has
 * faded out. Start builds one behaviour tree whose top-level steps each guard themselves with a
 * completion flag, and Update ticks that tree every frame. Steps hand off through the private
 * flags and timestamps below, and the two button callbacks set the flags that the tree waits on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FluentBehaviourTree;

/// <summary>
/// All timing reads Time.time instead of the delta passed to Tick, so a fade reached late jumps
/// straight to the alpha for the current time instead of resuming where it left off.
/// </summary>
public class OpeningController: MonoBehaviour
{
    // GameObject buttons, used to unlock them once fading is complete
    Button yesButton;
    /// <summary>
    /// Both buttons are made interactable only in EndButtonFadeIn, and either click callback turns
    /// both off again; Update reads this state to decide whether to steer selection.
    /// </summary>
    Button noButton;
    /// <summary>
    /// renvetoLogo fades first and gameLogo second; both go through the same image fade state,
    /// which works because they never fade at the same time.
    /// </summary>
    Image renvetoLogo;
    Image gameLogo;
    /// <summary>
    /// The same Text is faded in, rewritten by ChangeText, faded out, faded in again and faded out
    /// once more.
    /// </summary>
    Text text;

    /// <summary>
    /// Looked up across all loaded scenes rather than under this object; it is used to start the
    /// music, fade it out and read its volume.
    /// </summary>
    SceneAudioController sceneAudioController;

    // for starting up and intro fade logic
    bool startingUp;

    /// <summary>
    /// With the defaults of 3 seconds each, the logo part takes about 24 seconds before the text
    /// starts: 3 fade in, 3 shown, 3 fade out and a 3 second gap per logo, then 3 more after the
    /// second logo.
    /// </summary>
    [Header("Fade Parameters")]
    [Tooltip("How long it takes each logos to fade in on startup.")]
    [SerializeField] float fadeInDuration = 3f;

    /// <summary>
    /// Used for both logos, measured from each logo's recorded fade-in completion time.
    /// </summary>
    [SerializeField]
    [Tooltip("How long the logo will stay on screen, after finishing the fade in until fading out.")]
    float logoShowDuration = 3f;

    /// <summary>
    /// Shared by the logo, text and button fade-outs.
    /// </summary>
    [SerializeField]
    [Tooltip("How long it takes for each logos to fade out on startup.")]
    float fadeOutDuration = 3f;

    /// <summary>
    /// Drives four waits: between the logos, after the second logo, after the reply text fades in,
    /// and after it fades out.
    /// </summary>
    [Tooltip("The duration between each image fading in/out and between the last image fading out and the text/buttons fading in.")]
    [SerializeField] float interActionWaitDuration = 3f;

    // for changing text and fading buttons logic
    [Header("Text Parameters")]
    [SerializeField]
    [Tooltip("The new text to be revealed on clicking yes.")]
    string clickedYesText = "Good. Dreams are simpler, anyways.";

    /// <summary>
    /// The text-change step checks the yes flag first, so this text is used only when yes was not
    /// clicked.
    /// </summary>
    [SerializeField]
    [Tooltip("The new text to be revealed on clicking no.")]
    string clickedNoText = "Well, at least pretend that you are still asleep.";

    /// <summary>
    /// Measured from the first text fade-out completion, so with 0.75 the reply starts fading in
    /// 0.75 s after the question disappears; the text swap happens inside that gap.
    /// </summary>
    [Tooltip("How long the delay should be after the text fades out.")]
    [SerializeField] float textHideDuration = 0.75f;

    /// <summary>
    /// Handed to the audio controller in logo one's fade-in step, ahead of the logo fade.
    /// </summary>
    [Header("Audio Parameters")]
    public AudioClip fadeInClip;

    /// <summary>
    /// Passed to both the music fade-in call and the fade-out call.
    /// </summary>
    [Range(0, 1)]
    [SerializeField] float volumeToChangeTo = 0.5f;

    /// <summary>
    /// Passed with either speed to SetUpFadeParameters; it is separate from the fixed 0.01 that
    /// CheckMusicFadeOutCompletion compares against.
    /// </summary>
    [SerializeField]
    [Tooltip("Set volume to end previous clip at here")] 
    [Range(0, 1)] float fadeOutThreshold = 0.01f;

    /// <summary>
    /// Used only by the fade-in call in InitiateMusicFade.
    /// </summary>
    [SerializeField]
    [Tooltip("Set volume change per second when fading in here")] 
    [Range(0, 1)] float fadeInSpeed = 0.2f;

    /// <summary>
    /// Used only by the fade-out call in InitiateMusicFade.
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    [Tooltip("Set volume change per second when fading out here")] 
    float fadeOutSpeed = 0.065f;

    #region Fading Bools

    /// <summary>
    /// The initiated flag makes only the first tick of an image fade record the start time.
    /// ResetImageFade clears it so the next image fade records its own.
    /// </summary>
    bool imageFadeInitiated;
    float imageFadeStartTime;

    /// <summary>
    /// One pair covers all four text fades, so each must reset before the next text fade begins.
    /// </summary>
    bool textFadeInitiated;
    float textFadeStartTime;

    /// <summary>
    /// Kept apart from the text pair because the text and button fade-outs run side by side and
    /// would otherwise overwrite each other's start time.
    /// </summary>
    bool buttonFadeInitiated;
    float buttonFadeStartTime;

    /// <summary>
    /// Each completion flag makes its step's guard fail, so the top-level selector skips past it.
    /// The timestamp beside a flag is the start point of the wait that follows.
    /// </summary>
    bool logoOneFadeInComplete;
    float logoOneFadeInCompletionTime;
    bool logoOneWaitComplete;
    bool logoOneFadeOutComplete;
    float logoOneFadeOutCompletionTime;
    bool waitBetweenLogosComplete;

    bool logoTwoFadeInComplete;
    float logoTwoFadeInCompletionTime;
    bool logoTwoWaitComplete;
    bool logoTwoFadeOutComplete;
    float logoTwoFadeOutCompletionTime;
    bool waitAfterLogosComplete;

    /// <summary>
    /// No timestamp here, because the button fade that follows starts at once instead of waiting.
    /// </summary>
    bool firstTextFadeInComplete;

    bool buttonsFadeInComplete;

    /// <summary>
    /// While both flags are false, the gate step succeeds and ends every tick, holding the tree.
    /// Once either flag is set the gate fails and the tree moves on; these flags also pick the
    /// reply text.
    /// </summary>
    bool yesButtonClicked;
    bool noButtonClicked;

    /// <summary>
    /// Guards the single call that starts the music fade-out.
    /// </summary>
    bool musicFadeOutStarted;

    bool firstTextFadeOutComplete;
    float firstTextFadeOutCompletionTime;

    /// <summary>
    /// Set by ChangeText so the text swap happens once.
    /// </summary>
    bool textChanged;
    bool textHideDurationComplete;

    bool secondTextFadeInComplete;
    float secondTextFadeInCompletionTime;
    bool preTextandButtonFadeOutWaitComplete;

    bool secondTextFadeOutComplete;
    float secondTextFadeOutCompletionTime;

    bool buttonsFadeOutComplete;

    bool postTextandButtonFadeOutWaitComplete;

    #endregion

    /// <summary>
    /// Root of the tree built in Start and ticked in Update; Unity runs Start before the first
    /// Update, so it is set before it is used.
    /// </summary>
    IBehaviourTreeNode behaviour;

    void Start()
    {
        App.ResolveDependencies(this);

        // Each part is fetched by the child name given here, so renaming these objects in the
        // scene has to be matched here.
        yesButton = Utils.ExpectComponentInChildren<Button>(gameObject, "Yes Button");
        noButton = Utils.ExpectComponentInChildren<Button>(gameObject, "No Button");
        renvetoLogo = Utils.ExpectComponentInChildren<Image>(gameObject, "Renveto Logo");
        gameLogo = Utils.ExpectComponentInChildren<Image>(gameObject, "Game Logo");
        text = Utils.ExpectComponentInChildren<Text>(gameObject, "Text");

        sceneAudioController = Utils.ExpectComponentInLoadedScenes<SceneAudioController>();

        startingUp = true;

        // The selector ticks its children in order and stops at the first that returns Success or
        // Running. Each step opens with an Inverter over its own done flag, so a finished step
        // fails at once and control falls through to the next. An unfinished step returns Running
        // while fading or waiting, which blocks every later step. A step that finishes returns
        // Success and ends that tick, so the following step starts on the next frame. Any step
        // added here needs its own flag, or it will be re-entered every tick.
        behaviour = new BehaviourTreeBuilder()
            .Selector("canvas-logic")
            .Sequence("fade-in-logo-one")
            .Inverter("should-still-be-fading-logo-one-in")
            .Condition("logo-one-faded-in", t => logoOneFadeInComplete)
            .End()
            .Sequence("fade-logo-one-in")
            .Do("fade-in-music", t => InitiateMusicFade(FadeDirection.IN))
            .Splice(FadeTree(renvetoLogo, FadeDirection.IN))
            .Do("set-end-flag", t => EndLogoOneFadeIn())
            .End()
            .End()
            .Sequence("wait-until-fade-out")
            .Inverter("should-still-be-waiting")
            .Condition("wait-complete", t => logoOneWaitComplete)
            .End()
            .Do("wait-ended", t => Wait(logoOneFadeInCompletionTime, logoShowDuration))
            .Do("end-wait", t => EndLogoOneShow())
            .End()
            .Sequence("fade-out-logo-one")
            .Inverter("should-still-be-fading-logo-one-out")
            .Condition("logo-one-faded-out", t => logoOneFadeOutComplete)
            .End()
            .Sequence("fade-logo-one-out")
            .Splice(FadeTree(renvetoLogo, FadeDirection.OUT))
            .Do("set-end-flag", t => EndLogoOneFadeOut())
            .End()
            .End()
            .Sequence("wait-before-second-logo")
            .Inverter("should-still-be-waiting")
            .Condition("wait-complete", t => waitBetweenLogosComplete)
            .End()
            .Do("wait-ended", t => Wait(logoOneFadeOutCompletionTime, interActionWaitDuration))
            .Do("end-wait", t => EndInterLogoWait())
            .End()
            .Sequence("fade-in-logo-two")
            .Inverter("should-still-be-fading-logo-two-in")
            .Condition("logo-two-faded-in", t => logoTwoFadeInComplete)
            .End()
            .Sequence("fade-logo-two-in")
            .Splice(FadeTree(gameLogo, FadeDirection.IN))
            .Do("set-end-flag", t => EndLogoTwoFadeIn())
            .End()
            .End()
            .Sequence("wait-until-fade-out")
            .Inverter("should-still-be-waiting")
            .Condition("wait-complete", t => logoTwoWaitComplete)
            .End()
            .Do("wait-ended", t => Wait(logoTwoFadeInCompletionTime, logoShowDuration))
            .Do("end-wait", t => EndLogoTwoShow())
            .End()
            .Sequence("fade-out-logo-two")
            .Inverter("should-still-be-fading-logo-two-out")
            .Condition("logo-two-faded-out", t => logoTwoFadeOutComplete)
            .End()
            .Sequence("fade-logo-two-out")
            .Splice(FadeTree(gameLogo, FadeDirection.OUT))
            .Do("set-end-flag", t => EndLogoTwoFadeOut())
            .End()
            .End()
            .Sequence("wait-before-text-and-button-fade")
            .Inverter("should-still-be-waiting")
            .Condition("wait-complete", t => waitAfterLogosComplete)
            .End()
            .Do("wait-ended", t => Wait(logoTwoFadeOutCompletionTime, interActionWaitDuration))
            .Do("end-wait", t => EndPostLogoWait())
            .End()
            .Sequence("fade-in-text")
            .Inverter("should-still-be-fading")
            .Condition("text-in", t => firstTextFadeInComplete)
            .End()
            .Splice(FadeTree(text, FadeDirection.IN))
            .Do("set-end-flag", t => EndTextFadeIn(1))
            .End()
            .Sequence("fade-in-buttons")
            .Inverter("should-still-be-fading")
            .Condition("buttons-in", t => buttonsFadeInComplete)
            .End()
            .Splice(FadeTree(yesButton, noButton, FadeDirection.IN))
            .Do("set-end-flag", t => EndButtonFadeIn())
            .End()
            .Sequence("must-have-clicked-a-button")
            .Inverter("no-must-be-clicked-to-continue")
            .Condition("no-button-clicked", t => noButtonClicked)
            .End()
            .Inverter("yes-must-be-clicked-to-continue")
            .Condition("yes-button-clicked", t => yesButtonClicked)
            .End()
            .End()
            .Sequence("fade-music-out")
            .Inverter("should-not-have-started-yet")
            .Condition("started-music-fade-out", t => musicFadeOutStarted)
            .End()
            .Do("fade-music-out", t => InitiateMusicFade(FadeDirection.OUT))
            .End()
            .Parallel("fade-everything-out", 2, 1)
            .Sequence("fade-out-text")
            .Inverter("should-still-be-fading")
            .Condition("text-out", t => firstTextFadeOutComplete)
            .End()
            .Splice(FadeTree(text, FadeDirection.OUT))
            .Do("set-end-flag", t => EndTextFadeOut(1))
            .End()
            .Sequence("fade-out-buttons")
            .Inverter("should-still-be-fading")
            .Condition("buttons-out", t => buttonsFadeOutComplete)
            .End()
            .Splice(FadeTree(yesButton, noButton, FadeDirection.OUT))
            .Do("set-end-flag", t => EndButtonFadeOut())
            .End()
            .End()
            .Sequence("text-change")
            .Inverter("should-not-have-changed-yet")
            .Condition("text-out", t => textChanged)
            .End()
            .Selector("change-for-yes-or-no")
            .Sequence("yes-clicked")
            .Condition("clicked-yes", t => yesButtonClicked)
            .Do("change-to-yes-text", t => ChangeText(clickedYesText))
            .End()
            .Sequence("no-clicked")
            .Condition("clicked-no", t => noButtonClicked)
            .Do("change-to-no-text", t => ChangeText(clickedNoText))
            .End()
            .End()
            .End()
            .Sequence("wait-before-text-returns")
            .Inverter("should-still-be-waiting")
            .Condition("wait-complete", t => textHideDurationComplete)
            .End()
            .Do("wait-ended", t => Wait(firstTextFadeOutCompletionTime, textHideDuration))
            .Do("end-wait", t => EndTextHide())
            .End()
            .Sequence("second-text-fade-in")
            .Inverter("should-still-be-fading")
            .Condition("text-in", t => secondTextFadeInComplete)
            .End()
            .Splice(FadeTree(text, FadeDirection.IN))
            .Do("set-end-flag", t => EndTextFadeIn(2))
            .End()
            .Sequence("wait-before-text-and-button-fade")
            .Inverter("should-still-be-waiting")
            .Condition("wait-complete", t => preTextandButtonFadeOutWaitComplete)
            .End()
            .Do("wait-ended", t => Wait(secondTextFadeInCompletionTime, interActionWaitDuration))
            .Do("end-wait", t => EndPreTextandButtonFadeOutWait())
            .End()
            .Sequence("fade-out-text-2")
            .Inverter("should-still-be-fading")
            .Condition("text-out", t => secondTextFadeOutComplete)
            .End()
            .Splice(FadeTree(text, FadeDirection.OUT))
            .Do("set-end-flag", t => EndTextFadeOut(2))
            .End()
            .Sequence("wait-after-text-and-button-fade")
            .Inverter("should-still-be-waiting")
            .Condition("wait-complete", t => postTextandButtonFadeOutWaitComplete)
            .End()
            .Do("wait-ended", t => Wait(secondTextFadeOutCompletionTime, interActionWaitDuration))
            .Do("end-wait", t => EndPostTextandButtonFadeOutWait())
            .End()
            .Sequence("switch-scenes")
            .Condition("music-has-finished-fading", t => CheckMusicFadeOutCompletion())
            .Do("scene-change", t => SwitchScene())
            .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Ticks the tree first, then, only while both buttons accept input, turns a strong horizontal
    /// push into a button selection.
    /// </summary>
    void Update()
    {
        // TimeData carries the frame delta, but no step reads it; the fades and waits go by
        // Time.time.
        behaviour.Tick(new TimeData(Time.deltaTime));

        if (yesButton.interactable && noButton.interactable)
        {
            // The ±0.75 thresholds leave a dead zone. For example, -0.8 selects yes, 0.8 selects
            // no, and 0.5 changes nothing, so the current selection stays.
            if (InputManager.Instance.GetHorizontalMovement() <= -0.75f)
            {
                yesButton.Select();
            }
            else if (InputManager.Instance.GetHorizontalMovement() >= 0.75f)
            {
                noButton.Select();
            }
        }
    }

    enum FadeDirection { IN, OUT }

    /// <summary>
    /// Builds an image-fade subtree to be spliced into the main tree. On its first tick the
    /// selector finds imageFadeInitiated false and records the start time. While the duration has
    /// not passed, FadeImage returns Running, so the subtree does too. Once it has passed, the end
    /// sequence writes the final colour, resets the shared state and returns Success, so the
    /// caller's set-end-flag runs in the same tick.
    /// </summary>
    IBehaviourTreeNode FadeTree(Image imageToFade, FadeDirection direction)
    {
        return new BehaviourTreeBuilder()
            .Sequence("fade-image-logic")
            .Selector("initiate-fade")
            .Condition("already-initiated", t => imageFadeInitiated)
            .Do("initiate-fade", t => InitiateImageFade())
            .End()
            .Selector("update-fade")
            .Condition("fade-complete", t => CheckImageFadeComplete(direction))
            .Do("fade-in", t => FadeImage(imageToFade, false, direction))
            .End()
            .Sequence("end-fade-in")
            .Do("final-fade-in-increment", t => FadeImage(imageToFade, true, direction))
            .Do("reset-fade-in", t => ResetImageFade())
            .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Same shape as the image version but on the text state. It is spliced four times over one
    /// Text, so each copy must reach ResetTextFade before the next one starts.
    /// </summary>
    IBehaviourTreeNode FadeTree(Text textToFade, FadeDirection direction)
    {
        return new BehaviourTreeBuilder()
            .Sequence("fade-text-logic")
            .Selector("initiate-fade")
            .Condition("already-initiated", t => textFadeInitiated)
            .Do("initiate-fade", t => InitiateTextFade())
            .End()
            .Selector("update-fade")
            .Condition("fade-complete", t => CheckTextFadeComplete(direction))
            .Do("fade-in", t => FadeText(textToFade, false, direction))
            .End()
            .Sequence("end-fade-in")
            .Do("final-fade-in-increment", t => FadeText(textToFade, true, direction))
            .Do("reset-fade-in", t => ResetTextFade())
            .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Same shape again, using the button state to fade both buttons as one.
    /// </summary>
    IBehaviourTreeNode FadeTree(Button buttonToFadeOne, Button buttonToFadeTwo, FadeDirection direction)
    {
        return new BehaviourTreeBuilder()
            .Sequence("fade-text-logic")
            .Selector("initiate-fade")
            .Condition("already-initiated", t => buttonFadeInitiated)
            .Do("initiate-fade", t => InitiateButtonFade())
            .End()
            .Selector("update-fade")
            .Condition("fade-complete", t => CheckButtonFadeComplete(direction))
            .Do("fade-in", t => FadeButtons(buttonToFadeOne, buttonToFadeTwo, false, direction))
            .End()
            .Sequence("end-fade-in")
            .Do("final-fade-in-increment", t => FadeButtons(buttonToFadeOne, buttonToFadeTwo, true, direction))
            .Do("reset-fade-in", t => ResetButtonFade())
            .End()
            .End()
            .Build();
    }

    #region Task Parts

    #region End Wait and Fade Parts

    /// <summary>
    /// Example: if the fade-in completes at 13.0 with logoShowDuration 3, logo one starts fading
    /// out at 16.0.
    /// </summary>
    BehaviourTreeStatus EndLogoOneFadeIn()
    {
        logoOneFadeInComplete = true;
        logoOneFadeInCompletionTime = Time.time;
        return BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// Stamps the start of the gap before logo two appears.
    /// </summary>
    BehaviourTreeStatus EndLogoOneFadeOut()
    {
        logoOneFadeOutComplete = true;
        logoOneFadeOutCompletionTime = Time.time;
        return BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// Stamps the start of logo two's show wait.
    /// </summary>
    BehaviourTreeStatus EndLogoTwoFadeIn()
    {
        logoTwoFadeInComplete = true;
        logoTwoFadeInCompletionTime = Time.time;
        return BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// Stamps the start of the wait before the text fades in.
    /// </summary>
    BehaviourTreeStatus EndLogoTwoFadeOut()
    {
        logoTwoFadeOutComplete = true;
        logoTwoFadeOutCompletionTime = Time.time;
        return BehaviourTreeStatus.Success;
    }

    // process for all waits
    BehaviourTreeStatus Wait(float waitStart, float waitDuration)
    {
        // Keeps no timer of its own and compares now against start plus duration on every tick, so
        // the start must already be recorded. Example: with start 13 and duration 3 it returns
        // Running at 15.9 and Success from 16.0; a zero duration finishes on the first tick.
        if (Time.time >= waitStart + waitDuration)
        {
            return BehaviourTreeStatus.Success;
        }

        return BehaviourTreeStatus.Running;
    }

    // end waits (could maybe be one function but keeping it with end flags is readable enough)
    BehaviourTreeStatus EndLogoOneShow()
    {
        // From here on the guard fails, so Wait is no longer consulted for logo one.
        logoOneWaitComplete = true;
        return BehaviourTreeStatus.Success;
    }

    BehaviourTreeStatus EndLogoTwoShow()
    {
        logoTwoWaitComplete = true;
        return BehaviourTreeStatus.Success;
    }

    BehaviourTreeStatus EndInterLogoWait()
    {
        waitBetweenLogosComplete = true;
        return BehaviourTreeStatus.Success;
    }

    BehaviourTreeStatus EndPostLogoWait()
    {
        waitAfterLogosComplete = true;
        return BehaviourTreeStatus.Success;
    }

    // end fade ins
    BehaviourTreeStatus EndTextFadeIn(int occurrenceNumber)
    {
        // Any number other than 1 counts as the second fade-in. Only the second is followed by a
        // wait, so only it records a time.
        if (occurrenceNumber == 1)
        {
            firstTextFadeInComplete = true;
        }
        else
        {
            secondTextFadeInComplete = true;
            secondTextFadeInCompletionTime = Time.time;
        }

        return BehaviourTreeStatus.Success;
    }

    BehaviourTreeStatus EndButtonFadeIn()
    {
        // Enabling input only here means clicks and selection steering start once the buttons are
        // fully visible.
        buttonsFadeInComplete = true;
        yesButton.interactable = true;
        noButton.interactable = true;
        return BehaviourTreeStatus.Success;
    }

    // end fade outs for text
    BehaviourTreeStatus EndTextFadeOut(int occurrenceNumber)
    {
        // Any number other than 1 counts as the second fade-out. The first time feeds the hide
        // wait before the reply, and the second feeds the last wait before the scene switch.
        if (occurrenceNumber == 1)
        {
            firstTextFadeOutComplete = true;
            firstTextFadeOutCompletionTime = Time.time;
        }
        else
        {
            secondTextFadeOutComplete = true;
            secondTextFadeOutCompletionTime = Time.time;
        }

        return BehaviourTreeStatus.Success;
    }

    // end wait between fade outs
    BehaviourTreeStatus EndTextHide()
    {
        textHideDurationComplete = true;
        return BehaviourTreeStatus.Success;
    }

    // end fade out for buttons
    BehaviourTreeStatus EndButtonFadeOut()
    {
        // The text and button fade-outs run under a Parallel given failure count 2 and success
        // count 1. It returns Success on the tick either branch finishes, and it is passed only
        // once both flags are set and both branches fail. Both branches use fadeOutDuration, so
        // they end together.
        buttonsFadeOutComplete = true;
        return BehaviourTreeStatus.Success;
    }

    BehaviourTreeStatus EndPreTextandButtonFadeOutWait()
    {
        // Its wait is measured from the second text fade-in, so the reply stays fully shown for
        // interActionWaitDuration.
        preTextandButtonFadeOutWaitComplete = true;
        return BehaviourTreeStatus.Success;
    }

    BehaviourTreeStatus EndPostTextandButtonFadeOutWait()
    {
        // After this, only the scene switch remains, and it retries each tick until the music is
        // quiet.
        postTextandButtonFadeOutWaitComplete = true;
        return BehaviourTreeStatus.Success;
    }

    #endregion

    #region Image FadeIn

    BehaviourTreeStatus InitiateImageFade()
    {
        // Reached only on a fade's first tick, because the selector checks imageFadeInitiated
        // first. The recorded time is the zero point for FadeImage and CheckImageFadeComplete.
        imageFadeStartTime = Time.time;
        imageFadeInitiated = true;

        return BehaviourTreeStatus.Success;
    }

    bool CheckImageFadeComplete(FadeDirection direction)
    {
        // The direction picks which duration applies: fadeInDuration for IN and fadeOutDuration
        // for OUT.
        if (direction == FadeDirection.IN)
        {
            return Time.time >= imageFadeStartTime + fadeInDuration;
        }
        else
        {
            return Time.time >= imageFadeStartTime + fadeOutDuration;
        }
    }

    BehaviourTreeStatus FadeImage(Image imageToFade, bool lastFade, FadeDirection direction)
    {
        if (direction == FadeDirection.IN)
        {
            // Example: with a start at 10 and fadeInDuration 3, at 11.5 the ratio is 0.5 and alpha
            // is 0.5; the clamp holds later ticks at 1. The colour is set whole, so any tint on
            // the image becomes white.
            float percentageComplete = Mathf.Clamp01((Time.time - imageFadeStartTime) / fadeInDuration);
            imageToFade.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, percentageComplete);
        }
        else
        {
            float percentageComplete = Mathf.Clamp01((Time.time - imageFadeStartTime) / fadeOutDuration);
            // Reverses the lerp, so alpha reaches 0 when the ratio reaches 1.
            imageToFade.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), percentageComplete);
        }

        // lastFade is true only from the end sequence. It writes the same colour but returns
        // Success so the reset can follow; with false, Running keeps the subtree waiting.
        if (lastFade)
        {
            return BehaviourTreeStatus.Success;
        }

        return BehaviourTreeStatus.Running;
    }

    BehaviourTreeStatus ResetImageFade()
    {
        // Without clearing the flag, the next image fade would skip initiation, reuse this old
        // start time and count as complete at once.
        imageFadeInitiated = false;
        imageFadeStartTime = 0;
        return BehaviourTreeStatus.Success;
    }

    #endregion

    #region Text Fading

    BehaviourTreeStatus InitiateTextFade()
    {
        // Marks the first tick of a text fade, mirroring the image version.
        textFadeStartTime = Time.time;
        textFadeInitiated = true;

        return BehaviourTreeStatus.Success;
    }

    bool CheckTextFadeComplete(FadeDirection direction)
    {
        if (direction == FadeDirection.IN)
        {
            return Time.time >= textFadeStartTime + fadeInDuration;
        }
        else
        {
            return Time.time >= textFadeStartTime + fadeOutDuration;
        }
    }

    BehaviourTreeStatus FadeText(Text textToFade, bool lastFade, FadeDirection direction)
    {
        if (direction == FadeDirection.IN)
        {
            // The colour is set whole here too, so the text ends up white at full alpha.
            float percentageComplete = Mathf.Clamp01((Time.time - textFadeStartTime) / fadeInDuration);
            textToFade.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, percentageComplete);
        }
        else
        {
            float percentageComplete = Mathf.Clamp01((Time.time - textFadeStartTime) / fadeOutDuration);
            textToFade.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), percentageComplete);
        }

        if (lastFade)
        {
            return BehaviourTreeStatus.Success;
        }

        return BehaviourTreeStatus.Running;
    }

    BehaviourTreeStatus ResetTextFade()
    {
        // All four text fades share this state, which is why each must end here before the next
        // one begins.
        textFadeInitiated = false;
        textFadeStartTime = 0;
        return BehaviourTreeStatus.Success;
    }

    #endregion

    #region Button Fading

    BehaviourTreeStatus InitiateButtonFade()
    {
        // Kept separate from the text start time so the parallel fade-out of text and buttons can
        // run together.
        buttonFadeStartTime = Time.time;
        buttonFadeInitiated = true;

        return BehaviourTreeStatus.Success;
    }

    bool CheckButtonFadeComplete(FadeDirection direction)
    {
        if (direction == FadeDirection.IN)
        {
            return Time.time >= buttonFadeStartTime + fadeInDuration;
        }
        else
        {
            return Time.time >= buttonFadeStartTime + fadeOutDuration;
        }
    }

    BehaviourTreeStatus FadeButtons(Button buttonToFadeOne, Button buttonToFadeTwo, bool lastFade, FadeDirection direction)
    {
        if (direction == FadeDirection.IN)
        {
            // Buttons fade through CanvasGroup alpha instead of colour, using the group found
            // upward from the first button; that alpha applies to everything under the group.
            // Example: 1.5 s into a 3 s fade-in gives alpha 0.5.
            float percentageComplete = Mathf.Clamp01((Time.time - buttonFadeStartTime) / fadeInDuration);
            buttonToFadeOne.GetComponentInParent<CanvasGroup>().alpha = percentageComplete;
        }
        else
        {
            float percentageComplete = Mathf.Clamp01((Time.time - buttonFadeStartTime) / fadeOutDuration);
            // A fade-out inverts the ratio, so 1.5 s into 3 s also gives 0.5, and the end of the
            // fade gives 0.
            buttonToFadeOne.GetComponentInParent<CanvasGroup>().alpha = 1 - percentageComplete;
        }

        if (lastFade)
        {
            return BehaviourTreeStatus.Success;
        }

        return BehaviourTreeStatus.Running;
    }

    BehaviourTreeStatus ResetButtonFade()
    {
        // Clears the button state so a later button fade records its own start.
        buttonFadeInitiated = false;
        buttonFadeStartTime = 0;
        return BehaviourTreeStatus.Success;
    }

    #endregion

    // change text
    BehaviourTreeStatus ChangeText(string textToChangeTo)
    {
        // Runs after the first text fade-out and before the hide wait ends, so the swap happens
        // while the text is invisible; textChanged stops the step from running again.
        text.text = textToChangeTo;
        textChanged = true;
        return BehaviourTreeStatus.Success;
    }

    // switch scenes
    BehaviourTreeStatus SwitchScene()
    {
        // LoadScene with a name and no mode uses single mode, which replaces every loaded scene,
        // including this one.
        SceneManager.LoadScene(SplitSceneManager.sharedSceneName);
        return BehaviourTreeStatus.Success;
    }

    BehaviourTreeStatus InitiateMusicFade(FadeDirection direction)
    {
        // The fade-in call passes the clip and the fade-out call passes null. Only the fade-out
        // sets musicFadeOutStarted, the guard of its one-time step.
        if (direction == FadeDirection.IN)
        {
            sceneAudioController.SetUpFadeParameters(fadeOutThreshold, fadeInSpeed);
            sceneAudioController.ChangeToNewTrack(true, fadeInClip, volumeToChangeTo);
        }
        else
        {
            sceneAudioController.SetUpFadeParameters(fadeOutThreshold, fadeOutSpeed);
            sceneAudioController.ChangeToNewTrack(true, null, volumeToChangeTo);
            musicFadeOutStarted = true;
        }

        return BehaviourTreeStatus.Success;
    }

    bool CheckMusicFadeOutCompletion()
    {
        // Until the music source volume drops to 0.01 or below, this condition fails. The whole
        // selector then fails for that tick, and the tree tries again next frame.
        return sceneAudioController.MusicAudioSource.volume <= 0.01f;
    }

    #endregion

    #region Button CallBacks

    /// <summary>
    /// Meant for the yes button's click. Disabling both buttons first blocks a second click from
    /// setting the other flag and stops Update from steering selection.
    /// </summary>
    public void YesClicked()
    {
        yesButton.interactable = false;
        noButton.interactable = false;
        yesButtonClicked = true;
    }

    public void NoClicked()
    {
        // Mirrors YesClicked, setting the no flag that the gate and the reply choice read.
        yesButton.interactable = false;
        noButton.interactable = false;
        noButtonClicked = true;
    }

    #endregion
}
