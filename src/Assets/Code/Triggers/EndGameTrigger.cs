/*
 * Loads "PrototypeEndScene" when a switch fires, replacing the loaded scenes. Deactivation does
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndGameTrigger : Trigger
{
    public override void Activate(AbstractSwitch activator)
    {
        SceneManager.LoadScene("PrototypeEndScene");
    }

    public override void Deactivate(AbstractSwitch activator)
    {

    }
    public override bool IsActive => false;
}
