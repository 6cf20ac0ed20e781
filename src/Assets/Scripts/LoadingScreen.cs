using System;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple loading bar UI
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    private Slider loadingBar;

    [SerializeField]
    private float maxMovementSpeed = 1;

    /// <summary>
    /// Set up the loading bar if it exists
    /// </summary>
    private void Awake()
    {
        loadingBar = Utils.ExpectComponentInChildren<Slider>(gameObject);
    }

    /// <summary>
    /// Set the progress on the loading bar
    /// </summary>
    /// <param name="progress">The scene loading progress.</param>
    public void SetProgress(float progress)
    {
        loadingBar.value = progress;
    }

    /// <summary>
    /// Called by the SplitSceneManager notify events.
    /// Set the progress on the loading bar.
    /// </summary>
    /// <param name="sender">The object that invoked the event.</param>
    /// <param name="e">The event arguments.</param>
    public void SplitSceneManager_NotifySceneLoadProgress(object sender, EventArgs e)
    {
        SceneLoadProgressEventArgs args = (SceneLoadProgressEventArgs)e;
        SetProgress(args.Progress);
    }

    /// <summary>
    /// Sets the LoadingScreen as active or inactive.
    /// </summary>
    /// <param name="active">Set as active or inactive.</param>
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
