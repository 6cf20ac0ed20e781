/*
 * Plays the game's closing sequence as a behaviour tree ticked once per frame. Music fades in,
 * then a logo image fades in, holds and fades out. Each credit's four text lines are then filled
 * in, faded in together, held and faded out, with an open source notice spliced in among them;
 * after that the music fades out and the application quits. Finished steps are guarded by flag
 * fields tested in Selectors, so they pass straight through when the tree is walked again on later
 * ticks. Timing compares Time.time with stamped start times, and image fades share one timer while
 * text fades share another.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is inelegant and relies on a few flags and the behaviour tree
/// not updating until a single frame has passed. Ideally we wouldn't have done
/// this, it's very hard to reason about and modify, but we ran out of time to
/// figure out a better way of doing it unfortunately.
/// </summary>
public class ClosingController : MonoBehaviour
{
    /// <summary>
    /// All durations below are in seconds, compared against Time.time.
    /// </summary>
    [Header("Fade Parameters")]
    [Tooltip("How long it takes each image to fade in.")]
    [SerializeField] private float imageFadeInDuration = 0.001f;
    [Tooltip("How long it takes each image to fade out.")]
    [SerializeField] private float imageFadeOutDuration = 2f;
    [Tooltip("How long it takes text to fade in on startup.")]
    [SerializeField] private float textFadeInDuration = 0.001f;
    [Tooltip("How long it takes text to fade out.")]
    [SerializeField] private float textFadeOutDuration = 3f;
    [Tooltip("How long it takes buttons to fade in on startup.")]
    [SerializeField] private float buttonFadeInDuration = 3f;
    [Tooltip("How long it takes buttons to fade out.")]
    [SerializeField] private float buttonFadeOutDuration = 3f;
    [Tooltip("How long the image will stay on screen, after finishing the fade in until fading out.")]
    [SerializeField] private float logoShowDuration = 3f;
    /// <summary>
    /// Not serialized; the logo fade-in waits until this many seconds after sceneStartTime.
    /// </summary>
    private float gameLogoWaitDuration = 2.375f;
    private float sceneStartTime;
    [Tooltip("The time that the first credit will wait to show after the gamelogo fades out.")]
    [SerializeField] private float firstCreditWaitTime = 1f;
    [Tooltip("The duration that the credit will remain on screen, after fading in, before fading out.")]
    [SerializeField] private float creditShowDuration = 2f;
    /// <summary>
    /// Zero-based slot in the credit sequence where the open source notice is spliced; if it is not
    /// below the number of credits, the notice goes after all of them.
    /// </summary>
    [Tooltip("Position in the credits of the credit for all the open source code used.")]
    [SerializeField] private int openSourceNoticePosition = 6;

    // UI elements
    private Button yesButton, noButton;
    private Image gameLogo;
    private Text memberName, memberPosition, memberEmail, memberSocialMedia;

    // Scene components
    private SceneAudioController sceneAudioController;

    // UI Fade variables
    private bool imageFadeInitiated;
    /// <summary>
    /// Shared by every image fade: the flag marks that imageFadeStartTime has been stamped, and it
    /// must be cleared before another image fade can start its own timer.
    /// </summary>
    private float imageFadeStartTime;
    /// <summary>
    /// Shared the same way by every text fade, including the four credit lines that fade in
    /// parallel, so they all read one start time.
    /// </summary>
    private bool textFadeInitiated;
    private float textFadeStartTime;
    private bool buttonFadeInitiated;
    private float buttonFadeStartTime;
    /// <summary>
    /// Each flag and time pair here is written together by EndCurrentAction when a logo or credit
    /// step finishes; the flag lets the step pass on later ticks and the time anchors the next
    /// wait.
    /// </summary>
    private bool gameLogoShown;
    private float gameLogoShowTime;
    private bool gameLogoShowComplete;
    private float gameLogoFadeOutTime;
    private bool gameLogoHidden;
    private float gameLogoHiddenTime;
    private bool creditNameShown;
    private float creditNameShowTime;
    private bool creditPositionShown;
    private float creditPositionShowTime;
    private bool creditEmailShown;
    private float creditEmailShowTime;
    private bool creditSocialMediaShown;
    private float creditSocialMediaShowTime;
    /// <summary>
    /// State of the open source notice, kept in fields rather than a Credit because it fades its
    /// own Text children instead of the four shared lines.
    /// </summary>
    private bool openSourceCreditsLoaded;
    private bool openSourceCreditsFadedIn;
    private float openSourceCreditsFadeInTime;
    private bool openSourceCreditsFadedOut;
    private float openSourceCreditsFadedOutTime;
    
    // Credit Variables
    [HeaderAttribute("Credit Parameters")]
    [Tooltip("The details of the credits.")]
    [SerializeField] private CreditContent[] creditInformation;
    /// <summary>
    /// Runtime state built from creditInformation in InitialiseCredits; each entry carries the
    /// flags its credit tree tests.
    /// </summary>
    private Credit[] Credits;

    // Audio variables
    [Header("Audio Parameters")]
    public AudioClip fadeInClip;
    /// <summary>
    /// Set once the matching music fade has been requested, so the request runs a single time.
    /// </summary>
    private bool musicFadeInStarted = false;
    private bool musicFadeOutStarted = false;

    [Range(0, 1)]
    [SerializeField] private float volumeToChangeTo = 0.5f;
    /// <summary>
    /// These three values are handed to SetUpFadeParameters before each music change.
    /// </summary>
    [SerializeField, Range(0, 1), Tooltip("Set volume to end previous clip at here")] private float fadeOutThreshold = 0.01f;
    [SerializeField, Range(0, 1), Tooltip("Set volume change per second when fading in here")] private float fadeInSpeed = 1f;
    [SerializeField, Range(0, 1), Tooltip("Set volume change per second when fading out here")] private float fadeOutSpeed = 0.065f;

    // Behaviour Tree
    private FluentBehaviourTree.IBehaviourTreeNode behaviour;

    //Open Source Credits
    [SerializeField] Transform openSourceCredits;

    /// <summary>
    /// Collected once in Awake and faded as a group by SetOpenSourceFadeAmount.
    /// </summary>
    Text[] openSourceCreditTexts;

    /// <summary>
    /// Runs before Start and before the first frame is drawn, so the notice is present but fully
    /// transparent from the outset.
    /// </summary>
    void Awake()
    {
        openSourceCredits.gameObject.SetActive(true);
        // Gathered while the parent is active, so these child Text components are found and ready
        // for later alpha changes.
        openSourceCreditTexts = openSourceCredits.GetComponentsInChildren<Text>();
        SetOpenSourceFadeAmount(0);
    }

    void Start()
    {
        // fetch game objects to update
        App.ResolveDependencies(this);
        // Anchor for the delay before the logo fade-in.
        sceneStartTime = Time.time;

        // These four Text elements are reused by every credit; UpdateCreditText overwrites them
        // before each credit fades in.
        gameLogo = Utils.ExpectComponentInChildren<Image>(gameObject, "Game Logo");
        memberName = Utils.ExpectComponentInChildren<Text>(gameObject, "Member Name");
        memberPosition = Utils.ExpectComponentInChildren<Text>(gameObject, "Member Position");
        memberEmail = Utils.ExpectComponentInChildren<Text>(gameObject, "Member Email");
        memberSocialMedia = Utils.ExpectComponentInChildren<Text>(gameObject, "Member Social Media");

        // Must run before the tree is built, because ShowCreditsTree walks Credits to decide which
        // subtrees to splice.
        InitialiseCredits();

        // fetch needed scene components
        sceneAudioController = Utils.ExpectComponentInLoadedScenes<SceneAudioController>();

        // setup the behaviour
        behaviour = new FluentBehaviourTree.BehaviourTreeBuilder()
            .Sequence("canvas-logic")
            .Selector("fade-music-in")
                .Condition("started-music-fade-in", t => musicFadeInStarted)
                .Do("fade-music-in", t => InitiateMusicFade(FadeDirection.IN))
            .End()

            .Splice(ShowGameLogoTree())

            .Condition("check-wait-complete", t => CheckWaitComplete(gameLogoHiddenTime, firstCreditWaitTime))

            .Splice(ShowCreditsTree())

            .Selector("fade-music-out")
                .Condition("started-music-fade-out", t => musicFadeOutStarted)
                .Do("fade-music-out", t => InitiateMusicFade(FadeDirection.OUT))
            .End()
            .Sequence("switch-scenes")
                .Condition("music-has-finished-fading", t => CheckMusicFadeOutCompletion())
                .Do("scene-change", t => QuitGame())
            .End()

            .End()
            .Build();
    }

    void Update()
    {
        // The actions inside the tree read Time.time directly and do not use the deltaTime passed
        // in TimeData.
        behaviour.Tick(new FluentBehaviourTree.TimeData(Time.deltaTime));
    }

    /*
    * Tree Switches
    */
    private FluentBehaviourTree.IBehaviourTreeNode ShowGameLogoTree()
    {
        // Worked timeline with the defaults, ignoring frame rounding: the logo starts fading in
        // once 2.375 s have passed after scene start and is fully shown about 0.001 s later. It
        // holds for 3 s, so the fade-out starts near 5.376 s and the logo is hidden near 7.376 s;
        // the first credit then starts once a further second has passed, near 8.376 s.
        var newTree = new FluentBehaviourTree.BehaviourTreeBuilder();
        return newTree
            .Sequence("show-game-logo")
                .Selector("fade-in-game-logo")
                    .Condition("game-logo-shown", t => gameLogoShown)
                    .Sequence("fade-in-game-logo")
                        .Condition("check-wait-complete", t => CheckWaitComplete(sceneStartTime, gameLogoWaitDuration))
                        .Splice(FadeTree(gameLogo, FadeDirection.IN))
                        .Do("set-end-flag", t => EndCurrentAction(out gameLogoShown, out gameLogoShowTime))
                    .End()
                .End()

                .Selector("show-game-logo")
                    .Condition("wait-complete", t => gameLogoShowComplete)
                    .Sequence("wait")
                        .Do("wait-ended", t => Wait(gameLogoShowTime, logoShowDuration))
                        .Do("end-wait", t => EndCurrentAction(out gameLogoShowComplete, out gameLogoFadeOutTime))
                    .End()
                .End()

                .Selector("fade-out-game-logo")
                    .Condition("game-logo-shown", t => gameLogoHidden)
                    .Sequence("fade-out-game-logo")
                        .Splice(FadeTree(gameLogo, FadeDirection.OUT))
                        .Do("set-end-flag", t => EndCurrentAction(out gameLogoHidden, out gameLogoHiddenTime))
                    .End()
                .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Builds one Sequence holding a subtree per credit and one for the open source notice; each
    /// subtree only succeeds once its credit has faded out, so the Sequence shows them one after
    /// another.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode ShowCreditsTree()
    {
        var creditTreeBuilder = new FluentBehaviourTree.BehaviourTreeBuilder()
            .Sequence("show-credits-logic");

        bool correctCreditReached = false;

        // Trace with 8 credits and position 6: i = 0 to 5 splice Credits[0] to Credits[5], i = 6
        // splices the notice, and i = 7 splices Credits[6], so entries after the notice run one
        // index behind the loop.
        for (int i = 0; i < Credits.Length; i++)
        {
            if (i == openSourceNoticePosition)
            {
                creditTreeBuilder.Splice(ShowOpenSourceCreditTree());
                correctCreditReached = true;
            }
            else if (correctCreditReached)
            {
                creditTreeBuilder.Splice(ShowCreditTree(Credits[i - 1]));
            }
            else
            {
                creditTreeBuilder.Splice(ShowCreditTree(Credits[i]));
            }
        }

        // Covers a position at or past the end of Credits, or an empty Credits array, by appending
        // the notice last.
        if (!correctCreditReached)
        {
            creditTreeBuilder.Splice(ShowOpenSourceCreditTree());
        }

        foreach (Credit CreditToShow in Credits)
        {
            creditTreeBuilder.Splice(ShowCreditTree(CreditToShow));
        }

        return creditTreeBuilder.End().Build();
    }

    /// <summary>
    /// Four steps that each pass once their Credit flag is set: copy the credit's text into the
    /// shared lines, fade them in, hold for creditShowDuration from fadeInTime, then fade them out.
    /// The lambdas capture the Credit object, so the out arguments write its fields.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode ShowCreditTree(Credit credit)
    {
        var newTree = new FluentBehaviourTree.BehaviourTreeBuilder();
        return newTree
            .Sequence("show-credit-logic")
                .Selector("switch-to-new-credit")
                    .Condition("already-switched", t => credit.loadedIn)
                    .Sequence("update-text")
                        .Do("update-credit-text", t => UpdateCreditText(credit))
                    .End()
                .End()

                .Selector("fade-in-credit")
                    .Condition("credit-shown", t => credit.fadedIn)
                    .Sequence("show-credit")
                        .Splice(FadeCreditTree(credit.fadedIn, FadeDirection.IN))
                        .Do("set-end-flag", t => EndCurrentAction(out credit.fadedIn, out credit.fadeInTime))
                    .End()
                .End()

                .Condition("check-wait-complete", t => CheckWaitComplete(credit.fadeInTime, creditShowDuration))

                .Selector("fade-out-credit")
                    .Condition("credit-hidden", t => credit.fadedOut)
                    .Sequence("hide-credit")
                        .Splice(FadeCreditTree(credit.fadedOut, FadeDirection.OUT))
                        .Do("set-end-flag", t => EndCurrentAction(out credit.fadedOut, out credit.fadeOutTime))
                    .End()
                .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Same shape as ShowCreditTree, but it fades the notice's own Text children by alpha and
    /// computes its progress inline instead of using the shared text timer.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode ShowOpenSourceCreditTree()
    {
        var newTree = new FluentBehaviourTree.BehaviourTreeBuilder();
        return newTree
            .Sequence("show-credit-logic")
                .Selector("switch-to-new-credit")
                    .Condition("already-switched", t => openSourceCreditsLoaded)
                    .Sequence("update-text")
                        .Do("update-credit-text", t =>
                        {
                            // Stamps the start of the fade-in; the fade-in step below measures its
                            // progress from this time.
                            openSourceCreditsFadeInTime = Time.time;
                            openSourceCreditsLoaded = true;
                            return FluentBehaviourTree.BehaviourTreeStatus.Success;
                        })
                    .End()
                .End()

                .Selector("fade-in-credit")
                    .Condition("credit-shown", t => openSourceCreditsFadedIn)
                    .Sequence("show-credit")
                        .Do("fade-in", t =>
                        {
                            // Example: with textFadeInDuration 0.001 the progress reaches 1 on the
                            // first tick after stamping, so the notice appears almost at once.
                            float fadeTime = Mathf.Clamp01(
                                (Time.time - openSourceCreditsFadeInTime) /
                                textFadeInDuration);

                            SetOpenSourceFadeAmount(fadeTime);

                            // Returns Running until full opacity, which makes the enclosing
                            // Sequence return Running and the tree resume here on the next tick.
                            if (fadeTime >= 1)
                            {
                                openSourceCreditsFadedIn = true;
                                return FluentBehaviourTree.BehaviourTreeStatus.Success;
                            }

                            return FluentBehaviourTree.BehaviourTreeStatus.Running;
                        })
                        .Do("set-end-flag", t => EndCurrentAction(out openSourceCreditsFadedIn, out openSourceCreditsFadeInTime))
                    .End()
                .End()

                .Condition("check-wait-complete", t => CheckWaitComplete(openSourceCreditsFadeInTime, creditShowDuration))

                .Selector("fade-out-credit")
                    .Condition("credit-hidden", t => openSourceCreditsFadedOut)
                    .Sequence("hide-credit")
                        .Do("fade-out", t =>
                        {
                            // The hold ends creditShowDuration after openSourceCreditsFadeInTime,
                            // which set-end-flag restamps when the fade-in finishes. Example:
                            // fade-in done at 50 s, hold 2 s, fade-out 3 s; at 53.5 s the time
                            // since the hold ended is 1.5, so fadeTime is 1 - 0.5 = 0.5.
                            float timeSinceFadeIn = Time.time - (openSourceCreditsFadeInTime + creditShowDuration);

                            float fadeTime = 1 - Mathf.Clamp01(timeSinceFadeIn / textFadeOutDuration);

                            SetOpenSourceFadeAmount(fadeTime);

                            if (fadeTime <= 0)
                            {
                                openSourceCreditsFadedOut = true;
                                return FluentBehaviourTree.BehaviourTreeStatus.Success;
                            }

                            return FluentBehaviourTree.BehaviourTreeStatus.Running;
                        })
                        .Do("set-end-flag", t => 
                            EndCurrentAction(out openSourceCreditsFadedOut, out openSourceCreditsFadedOutTime))
                    .End()
                .End()
            .End()
            .Build();
    }

    /// <summary>
    /// Keeps each text's RGB and replaces only its alpha, so the notice's own colours survive
    /// fading.
    /// </summary>
    void SetOpenSourceFadeAmount(float fadeAmount)
    {
        foreach (Text openSourceCreditText in openSourceCreditTexts)
        {
            Color textColour = openSourceCreditText.color;
            textColour.a = fadeAmount;
            openSourceCreditText.color = textColour;
        }
    }

    /// <summary>
    /// Runs the four shared text lines' fades in a Parallel node configured with 1 and 4, then
    /// resets the shared text timer. completionFlag is a bool copied when the tree is built, so
    /// later changes to the caller's field do not reach it; ShowCreditTree's outer Selector is what
    /// skips a finished fade. Each direction branch starts with a Condition, so only the branch
    /// matching direction runs.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode FadeCreditTree(bool completionFlag, FadeDirection direction)
    {
        var newTree = new FluentBehaviourTree.BehaviourTreeBuilder();

        return newTree
        .Selector("fade-out-first-credit")
            .Condition("credit-faded", t => completionFlag)
            .Sequence("fade-in-credit")
                .Condition("fading-in", t => direction == FadeDirection.IN)
                .Parallel("fade-in-credit", 1, 4)
                .Splice(FadeTree(memberName,         FadeDirection.IN, false))
                .Splice(FadeTree(memberPosition,     FadeDirection.IN, false))
                .Splice(FadeTree(memberEmail,        FadeDirection.IN, false))
                .Splice(FadeTree(memberSocialMedia,  FadeDirection.IN, false))
            .End()
            .Do( "reset-fades", t => ResetTextFade())
        .End()

        .Sequence("fade-out-credit")
            .Condition("fading-out", t => direction == FadeDirection.OUT)
            .Parallel("fade-out-credit", 1, 4)
            .Splice(FadeTree(memberName,        FadeDirection.OUT, false))
            .Splice(FadeTree(memberPosition,    FadeDirection.OUT, false))
            .Splice(FadeTree(memberEmail,       FadeDirection.OUT, false))
            .Splice(FadeTree(memberSocialMedia, FadeDirection.OUT, false))
        .End()
        .Do("reset-fades", t => ResetTextFade())
        .End()
        .End()
        .Build();
    }



    /// <summary>
    /// Fades the four shared lines one after another rather than together; each line's FadeTree
    /// resets the shared text timer when it finishes, so the next line starts its own fade.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode FadeInCreditByLineTree()
    {
        var newTree = new FluentBehaviourTree.BehaviourTreeBuilder();
        return newTree
            .Sequence("fade-in-lines")
            .Splice(FadeInCreditLineTree(memberName, creditNameShown, creditNameShowTime))
            .Splice(FadeInCreditLineTree(memberPosition, creditPositionShown, creditPositionShowTime))
            .Splice(FadeInCreditLineTree(memberEmail, creditEmailShown, creditEmailShowTime))
            .Splice(FadeInCreditLineTree(memberSocialMedia, creditSocialMediaShown, creditSocialMediaShowTime))
            .End()
            .Build();

    }

    /// <summary>
    /// The flag and time are value parameters captured by the lambdas, so EndCurrentAction writes
    /// to those captured copies and the "shown" Condition reads them back on later ticks.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode FadeInCreditLineTree(Text lineToShow, bool creditLineShownFlag, float creditLineShowTime)
    {
        var newTree = new FluentBehaviourTree.BehaviourTreeBuilder();
        return newTree
        .Selector("fade-in")
            .Condition("shown", t => creditLineShownFlag)
            .Sequence("fade-in")
                .Splice(FadeTree(lineToShow, FadeDirection.IN, true))
                .Do("set-end-flag", t => EndCurrentAction(out creditLineShownFlag, out creditLineShowTime))
            .End()
        .End()
        .Build();
    }



    /// <summary>
    /// Three stages per tick: stamp the shared image timer once, return Running from FadeImage
    /// until the duration has passed, then apply the final clamped colour and clear the timer so
    /// the next image fade starts fresh.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode FadeTree(Image imageToFade, FadeDirection direction)
    {
        var newTree = new FluentBehaviourTree.BehaviourTreeBuilder();
        return newTree
            .Sequence("fade-image-logic")

                // Initiate the fade in, grabbing key data
                .Selector("initiate-fade")
                    .Condition("already-initiated", t => imageFadeInitiated)
                    .Do("initiate-fade", t => InitiateImageFade())
                .End()

                // The actual fade in block
                .Selector("update-fade")
                    .Condition("fade-complete", t => CheckImageFadeComplete(direction))
                    .Do("fade-in", t => FadeImage(imageToFade, false, direction))
                .End()

                // Completing the fade in, doing final data updates and resetting timers
                .Sequence("end-fade-in")
                    .Do("final-fade-in-increment", t => FadeImage(imageToFade, true, direction))
                    .Do("reset-fade-in", t => ResetImageFade())
                .End()

            .End()
            .Build();
    }

    /// <summary>
    /// Same stages as the image version using the shared text timer. Passing resetOnFinish false
    /// leaves the timer set, which lets the parallel credit fades share one start time until
    /// FadeCreditTree resets it.
    /// </summary>
    private FluentBehaviourTree.IBehaviourTreeNode FadeTree(Text textToFade, FadeDirection direction, bool resetOnFinish)
    {
        var newTree = new FluentBehaviourTree.BehaviourTreeBuilder();
        return newTree
            .Sequence("fade-text-logic")

                // Initiate the fade in, grabbing key data
                .Selector("initiate-fade")
                    .Condition("already-initiated", t => textFadeInitiated)
                    .Do("initiate-fade", t => InitiateTextFade())
                .End()

                // The actual fade in block
                .Selector("update-fade")
                    .Condition("fade-complete", t => CheckTextFadeComplete(direction))
                    .Do("fade-in", t => FadeText(textToFade, false, direction))
                .End()

                // Completing the fade in, doing final data updates and resetting timers
                .Sequence("end-fade-in")
                    .Do("final-fade-in-increment", t => FadeText(textToFade, true, direction))

                    .Selector("check-for-reset")
                        .Inverter("should-reset-when-true")
                            .Condition("reset-on-end", t => resetOnFinish)
                        .End()
                        .Do("reset-fade-in", t => ResetTextFade())
                    .End()

                .End()

            .End()
            .Build();
    }

    /*
     * Image Fade Methods
     */
    private FluentBehaviourTree.BehaviourTreeStatus InitiateImageFade()
    {
        // Stamps the start of the shared image fade; the flag keeps later ticks from restamping it
        // while the fade runs.
        imageFadeStartTime = Time.time;
        imageFadeInitiated = true;
        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// True once the duration for the given direction has elapsed since the stamped start.
    /// </summary>
    private bool CheckImageFadeComplete(FadeDirection direction)
    {
        return (direction == FadeDirection.IN) ? (Time.time >= imageFadeStartTime + imageFadeInDuration)
            : (Time.time >= imageFadeStartTime + imageFadeOutDuration);
    }

    /// <summary>
    /// Sets the colour from progress = (now - start) / duration, clamped to 0..1. Example: a 2 s
    /// fade-out checked 0.5 s after its start gives progress 0.25 and alpha 0.75. Only alpha
    /// changes; RGB stays white.
    /// </summary>
    private FluentBehaviourTree.BehaviourTreeStatus FadeImage(Image imageToFade, bool lastFade, FadeDirection direction)
    {
        if (direction == FadeDirection.IN)
        {
            float fadeTime = Mathf.Clamp01((Time.time - imageFadeStartTime) / imageFadeInDuration);
            imageToFade.color = Color.Lerp(new Color(1f, 1f, 1f, 0), Color.white, fadeTime);
        }
        else
        {
            float fadeTime = Mathf.Clamp01((Time.time - imageFadeStartTime) / imageFadeOutDuration);
            imageToFade.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0), fadeTime);
        }

        // Running while the fade is under way keeps the Selector and Sequence above waiting; the
        // final call with lastFade true returns Success.
        return lastFade ? FluentBehaviourTree.BehaviourTreeStatus.Success : FluentBehaviourTree.BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Lets the next image fade, such as the logo's fade-out after its fade-in, take a new start
    /// time.
    /// </summary>
    private FluentBehaviourTree.BehaviourTreeStatus ResetImageFade()
    {
        imageFadeInitiated = false;
        imageFadeStartTime = 0;
        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    /*
     * Text Fade Methods
     */

    private FluentBehaviourTree.BehaviourTreeStatus InitiateTextFade()
    {
        // Stamps the shared text timer once per fade, as InitiateImageFade does for images.
        textFadeStartTime = Time.time;
        textFadeInitiated = true;
        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    /// <summary>
    /// True once the duration for the given direction has elapsed since the stamped text start.
    /// </summary>
    private bool CheckTextFadeComplete(FadeDirection direction)
    {
        return (direction == FadeDirection.IN) ? (Time.time >= textFadeStartTime + textFadeInDuration)
            : (Time.time >= textFadeStartTime + textFadeOutDuration);
    }

    private FluentBehaviourTree.BehaviourTreeStatus FadeText(Text textToFade, bool lastFade, FadeDirection direction)
    {
        if (direction == FadeDirection.IN)
        {
            // Same progress formula as FadeImage, using the text durations and setting the colour
            // of the given Text.
            float fadeTime = Mathf.Clamp01((Time.time - textFadeStartTime) / textFadeInDuration);
            textToFade.color = Color.Lerp(new Color(1f, 1f, 1f, 0), Color.white, fadeTime);
        }
        else
        {
            float fadeTime = Mathf.Clamp01((Time.time - textFadeStartTime) / textFadeOutDuration);
            textToFade.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0), fadeTime);
        }

        return lastFade ? FluentBehaviourTree.BehaviourTreeStatus.Success : FluentBehaviourTree.BehaviourTreeStatus.Running;
    }

    /// <summary>
    /// Clears the shared text timer so the following text fade stamps its own start.
    /// </summary>
    private FluentBehaviourTree.BehaviourTreeStatus ResetTextFade()
    {
        textFadeInitiated = false;
        textFadeStartTime = 0;
        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    /*
     * Button Fade Methods
     */
    private FluentBehaviourTree.BehaviourTreeStatus InitiateButtonFade()
    {
        // Stamps the shared button timer, mirroring the image and text versions.
        buttonFadeStartTime = Time.time;
        buttonFadeInitiated = true;
        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    private bool CheckButtonFadeComplete(FadeDirection direction)
    {
        // True once the button duration for the given direction has elapsed since the stamped
        // start.
        return (direction == FadeDirection.IN) ? (Time.time >= buttonFadeStartTime + buttonFadeInDuration)
            : (Time.time >= buttonFadeStartTime + buttonFadeOutDuration);
    }

    /// <summary>
    /// Drives the alpha of the CanvasGroup found above buttonToFadeOne: progress on IN and 1 minus
    /// progress on OUT.
    /// </summary>
    private FluentBehaviourTree.BehaviourTreeStatus FadeButtons(Button buttonToFadeOne, Button buttonToFadeTwo, bool lastFade, FadeDirection direction)
    {
        if (direction == FadeDirection.IN)
        {
            float fadeTime = Mathf.Clamp01((Time.time - buttonFadeStartTime) / buttonFadeInDuration);
            buttonToFadeOne.GetComponentInParent<CanvasGroup>().alpha = fadeTime;
        }
        else
        {
            float fadeTime = Mathf.Clamp01((Time.time - buttonFadeStartTime) / buttonFadeOutDuration);
            buttonToFadeOne.GetComponentInParent<CanvasGroup>().alpha = 1f - fadeTime;
        }

        return lastFade ? FluentBehaviourTree.BehaviourTreeStatus.Success : FluentBehaviourTree.BehaviourTreeStatus.Running;
    }

    private FluentBehaviourTree.BehaviourTreeStatus ResetButtonFade()
    {
        // Clears the shared button timer.
        buttonFadeInitiated = false;
        buttonFadeStartTime = 0;
        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    /*
     * Wait Methods
     */
    private FluentBehaviourTree.BehaviourTreeStatus Wait(float waitStart, float waitDuration)
    {
        // Returns Running rather than failing, so the wait step keeps the tree parked on it until
        // the time is reached.
        return (Time.time >= waitStart + waitDuration) ? FluentBehaviourTree.BehaviourTreeStatus.Success : FluentBehaviourTree.BehaviourTreeStatus.Running;
    }



    private bool CheckWaitComplete(float start, float duration)
    {
        // Unlike Wait this returns a bool for a Condition, so until the time passes the Condition
        // fails and the enclosing Sequence fails; Update retries it on the next frame. The
        // comparison is strict.
        return Time.time > start + duration;
    }

    /*
     * Audio Methods
     */
    private FluentBehaviourTree.BehaviourTreeStatus InitiateMusicFade(FadeDirection direction)
    {
        // Both directions set the fade speed first and then request a track change; the fade-out
        // passes no clip.
        if (direction == FadeDirection.IN)
        {
            sceneAudioController.SetUpFadeParameters(fadeOutThreshold, fadeInSpeed);
            sceneAudioController.ChangeToNewTrack(true, fadeInClip, volumeToChangeTo);
            musicFadeInStarted = true;
        }
        else
        {
            sceneAudioController.SetUpFadeParameters(fadeOutThreshold, fadeOutSpeed);
            sceneAudioController.ChangeToNewTrack(true, null, volumeToChangeTo);
            musicFadeOutStarted = true;
        }

        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    private bool CheckMusicFadeOutCompletion()
    {
        // Compares against a fixed 0.01 volume, after which the switch-scenes step may quit.
        return sceneAudioController.MusicAudioSource.volume <= 0.01f;
    }

    /*
     * Text Updating Methods
     */
    private FluentBehaviourTree.BehaviourTreeStatus UpdateCreditText(Credit credit)
    {
        // Overwrites all four shared lines with this credit's content, then marks the credit
        // loaded so this step passes on later ticks.
        memberName.text = credit.content.name;
        memberPosition.text = credit.content.position;
        memberEmail.text = credit.content.email;
        memberSocialMedia.text = credit.content.socialMedia;

        credit.loadedIn = true;
        credit.loadInTime = Time.time;

        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    /*
     * Scene Switch Methods
     */
    private FluentBehaviourTree.BehaviourTreeStatus QuitGame()
    {
        // Last action of the tree.
        Application.Quit();
        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    /*
     * End of Action Methods
     */
    private FluentBehaviourTree.BehaviourTreeStatus EndCurrentAction(out bool flag, out float timeCheck)
    {
        // Lets any step end by setting its own flag and time field through out arguments, which is
        // how each step records that it finished and when.
        flag = true;
        timeCheck = Time.time;
        return FluentBehaviourTree.BehaviourTreeStatus.Success;
    }

    /*
     * Initialisation Methods
     */

    private void InitialiseCredits()
    {
        // Wraps each serialized CreditContent in a Credit with fresh flags; an empty array yields
        // no credits, leaving only the notice in the credit sequence.
        int creditsLength = creditInformation.Length;
        Credits = new Credit[creditsLength];
        for (int i = 0; i < creditsLength; i++)
        {
            Credits[i] = new Credit(creditInformation[i]);
        }
    }

    /*
     * Types for easier management of elements
     */
    [System.Serializable]
    private class CreditContent
    {
        /// <summary>
        /// Serializable so these fields can be edited per credit in the Inspector.
        /// </summary>
        public string name;
        public string position;
        public string email;
        public string socialMedia;
    }

    // Used to represent a single credit
    private class Credit
    {
        /// <summary>
        /// Per-credit runtime state; the bool and float pairs are written by the credit tree's
        /// steps as they finish.
        /// </summary>
        public CreditContent content;

        public bool loadedIn;
        public float loadInTime;
        public bool fadedIn;
        public float fadeInTime;
        public bool fadedOut;
        public float fadeOutTime;
        public bool shown;
        public float showTime;

        public Credit(CreditContent input) { content = input; }
    }

    /// <summary>
    /// Chooses which duration, colour direction and tree branch a fade uses.
    /// </summary>
    private enum FadeDirection
    {
        IN, OUT
    }
}
