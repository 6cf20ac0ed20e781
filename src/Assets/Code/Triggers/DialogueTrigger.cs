/*
 * Shows dialogue from a text file in the shared TextBox when a switch fires. Activations are
 * ignored while any dialogue box is set up. Update advances the text only while this trigger owns
 * the box, and releases ownership when HideWhenFinished reports true.
 */
using UnityEngine;

public class DialogueTrigger : Trigger
{
    private TextBox textBox;
    [Header("TextBox Parameters")]
    [SerializeField]
    private string characterName;
    [SerializeField]
    private Sprite characterPortrait;
    public TextAsset textFile;

    private bool usingThisDialogueTrigger = false;
    void Start ()
    {
        textBox = Utils.ExpectComponentInLoadedScenes<TextBox>();
    }

    public override void Activate(AbstractSwitch activator)
    {
        //Only showing one dialogue trigger at a time
        if (IsActive)
            return;
        textBox.SetUpTextBox(characterName, characterPortrait, textFile.text);
        // Ownership is set inside a zero-second Utils.DoAfterSeconds coroutine rather than
        // directly, so it takes effect when that callback runs.
        StartCoroutine(Utils.DoAfterSeconds(0, () =>
        {
            usingThisDialogueTrigger = true;
        }));
    }
    void Update()
    {
        if (usingThisDialogueTrigger)
        {
            textBox.UpdateText();
        }
        // HideWhenFinished is called every frame, even while another trigger owns the box.
        if (textBox.HideWhenFinished(false, null))
        {
            usingThisDialogueTrigger = false;
        }
    }
    public override void Deactivate(AbstractSwitch activator)
    {
    }

    public override bool IsActive => textBox.HasTextBoxBeenSetup();
}
