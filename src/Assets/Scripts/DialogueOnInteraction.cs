using UnityEngine;

/// <summary>
/// Use to trigger dialogue when the player presses a button within a box collider.
/// </summary>
public class DialogueOnInteraction : AbstractDialogueTrigger
{
    void Update()
    {
        if(inRange && Input.GetMouseButtonDown(2) && !textBox.HasTextBoxBeenSetup())
        {
            textBox.SetUpTextBox(characterName, characterPortrait, textFile.text);
        }

        textBox.UpdateText();

        textBox.HideWhenFinished(destroyWhenFinished, gameObject);
    }

    /// <summary>
    /// When the player is inside the sphere, set the bool to true,
    /// allowing the player to press the button to trigger dialogue
    /// </summary>
    /// <param name="collider">The sphere collider.</param>
    void OnTriggerEnter(Collider collider)
    {
        if(collider.tag == "Player")
        {
            inRange = true;
            print("Player has entered dialogue sphere");
        }
    }
}
