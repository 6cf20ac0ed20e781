/*
 * Handles the main menu's buttons: Play disables its own button, then loads the shared scene by
 * name, and Exit quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// MainMenu scene UI script
/// </summary>
public class MainMenu : MonoBehaviour
{
    private Button playButton;

    private void Awake()
    {
        App.ResolveDependencies(this);

        playButton = Utils.ExpectComponentInChildren<Button>(gameObject, "Play button");
    }

    public void PlayClicked()
    {
        playButton.interactable = false;
        SceneManager.LoadScene(SplitSceneManager.sharedSceneName);
    }

    public void ExitClicked()
    {
        Application.Quit();
    }
}
