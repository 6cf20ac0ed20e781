using UnityEngine;

/// <summary>
/// Use to trigger dialogue when the player enters a collider
/// </summary>
public class DialogueOnCollision : AbstractDialogueTrigger
{
    void Update()
    {
        if(inRange && !textBox.HasTextBoxBeenSetup())
        {
            textBox.SetUpTextBox(characterName, characterPortrait, textFile.text);
        }

        if(inRange)
        {
            textBox.UpdateText();
        }

        textBox.HideWhenFinished(destroyWhenFinished, gameObject);
    }

    /// <summary>
    /// Display dialogue when the player has entered the sphere collider.
    /// </summary>
    /// <param name="collider">The collider.</param>
    void OnTriggerEnter(Collider collider)
    {
        if(collider.tag == "Player")
        {
            inRange = true;
            print("Player has entered dialogue sphere");
        }
    }
}
