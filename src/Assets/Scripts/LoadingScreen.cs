using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Simple loading bar UI
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    private Slider loadingBar;

    [SerializeField]
    private float maxMovementSpeed = 1;

    [SerializeField]
    [Tooltip("Build index of the room loaded when the Shared scene is loaded alone.")]
    private int firstRoomBuildIndex;

    [RSG.Dependency]
    public ISplitSceneManager SplitSceneManager { get; set; }

    /// <summary>
    /// Set up the loading bar if it exists
    /// </summary>
    private void Awake()
    {
        loadingBar = Utils.ExpectComponentInChildren<Slider>(gameObject);
    }

    /// <summary>
    /// When the Shared scene is loaded with no room, load the first room showing the progress
    /// </summary>
    private void Start()
    {
        if (SceneManager.sceneCount > 1)
        {
            SetActive(false);
            return;
        }

        App.ResolveDependencies(this);
        SplitSceneManager.NotifySceneLoadProgress += SplitSceneManager_NotifySceneLoadProgress;
        SetActive(true);
        SplitSceneManager.SwitchToScene(firstRoomBuildIndex, PlayerSpawnPoint.defaultName).Then(() =>
        {
            SplitSceneManager.NotifySceneLoadProgress -= SplitSceneManager_NotifySceneLoadProgress;
            SetActive(false);
        });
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
