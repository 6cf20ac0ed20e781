using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script to control the key icon and counter on the UI
/// </summary>
public class KeyUIController : MonoBehaviour
{
    private int numberOfKeys;

    private Image keyIcon;
    private Text keyCounter;

    void Start()
    {
        keyIcon = Utils.ExpectComponent<Image>(gameObject);
        keyCounter = Utils.ExpectComponentInChildren<Text>(gameObject);
    }

    void Update()
    {
        if(numberOfKeys > 0)
        {
            // Default values to render icon and counter text
            keyIcon.enabled = true;
            keyCounter.text = numberOfKeys.ToString() + "/5";
        }
        else
        {
            // If no keys in inventory, make sure they're not rendered
            keyIcon.enabled = false;
            keyCounter.text = string.Empty;
        }
    }

    /// <summary>
    /// Called when the player has picked up an item and has a key in maze room.
    /// Makes sure to increment the counter so the key count shows correctly.
    /// </summary>
    public void IncrementKeyCounter()
    {
        numberOfKeys++;
    }
}
