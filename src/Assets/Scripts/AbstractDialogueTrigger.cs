/*
 * Base for dialogue triggers: Start looks up the TextBox in the loaded scenes for subclasses to
 * drive each frame. Subclasses set inRange when a "Player"-tagged collider enters, and it is
 * cleared here on exit.
 */
using UnityEngine;

/// <summary>
/// Parent class for all Dialogue Triggers
/// </summary>
public abstract class AbstractDialogueTrigger : MonoBehaviour
{
    protected TextBox textBox;
    protected bool inRange;

    [SerializeField]
    [Header("TextBox Parameters")]
    protected string characterName;

    [SerializeField]
    protected Sprite characterPortrait;

    public TextAsset textFile;

    [SerializeField]
    protected bool destroyWhenFinished = true;

    void Start()
    {
        textBox = Utils.ExpectComponentInLoadedScenes<TextBox>();
    }

    void OnTriggerExit(Collider collider)
    {
        if(collider.tag == "Player")
        {
            inRange = false;
            print("Player has exited dialogue sphere");
        }
    }
}
