/*
 * Eases the scene camera's field of view between its starting value and a target over zoomDuration
 * seconds. Activate starts a zoom only if none is running. Update then drives ZoomAction, and each
 * completed zoom flips the direction, so successive activations zoom in and then back out.
 */
using UnityEngine;

public class CameraZoomTrigger : Trigger
{
    private Camera cameraInScene;
    private float initialFieldOfView;

    [SerializeField]
    private float targetFieldOfView = 30.0f;
    [SerializeField]
    private float zoomDuration = 2.0f;
    private bool canZoomNow;
    private bool zoomedIn;
    private float zoomElapsedDuration;

    // Use this for initialization
    void Start()
    {
        cameraInScene = Utils.ExpectComponentInLoadedScenes<Camera>();
        initialFieldOfView = cameraInScene.fieldOfView;
    }

    // Update is called once per frame
    void Update()
    {
        // The timer advances every frame, but Activate resets it to zero when a zoom starts.
        zoomElapsedDuration += Time.deltaTime;

        if (canZoomNow)
        {
            if (!zoomedIn)
            {
                ZoomAction(initialFieldOfView, targetFieldOfView);
            }
            else
            {
                ZoomAction(targetFieldOfView, initialFieldOfView);
            }
        }
    }

    public override void Activate(AbstractSwitch activator)
    {
        if (!canZoomNow)
        {
            canZoomNow = true;
            zoomElapsedDuration = 0;
        }
    }

    public override void Deactivate(AbstractSwitch activator)
    {
    }

    public override bool IsActive => false;

    private void ZoomAction(float startFieldOfView, float endFieldOfView)
    {
        // For example, 1 second into a 2-second zoom the fraction is 0.5, which is passed through
        // Utils.Sinerp before the Lerp. Clamping keeps the fraction at 1 after the duration ends.
        float zoomFraction = Mathf.Clamp01(zoomElapsedDuration / zoomDuration);
        cameraInScene.fieldOfView = Mathf.Lerp(startFieldOfView, endFieldOfView, Utils.Sinerp(zoomFraction));
        // Completion is detected by exact equality with the end value. Reaching it stops the zoom
        // and flips zoomedIn so the next activation goes the other way.
        if (cameraInScene.fieldOfView == endFieldOfView)
        {
            canZoomNow = false;
            zoomedIn = !zoomedIn;
        }
    }
}
