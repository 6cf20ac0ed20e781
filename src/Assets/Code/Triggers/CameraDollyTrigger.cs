/*
 * Sets the follow distance of the scene's CameraController to a serialized value when a switch
 * fires. The distance is not restored on deactivation.
 */
using UnityEngine;

public class CameraDollyTrigger : Trigger
{
    private CameraController cameraInScene;

    private float initialFollowDistance;
    [Tooltip("The distance that the camera follows the player at.")]
    [SerializeField]
    private float newFollowDistance = 27.5f;

    void Start()
    {
        // Start looks up the CameraController in the loaded scenes, so Activate relies on Start
        // having run first.
        cameraInScene = Utils.ExpectComponentInLoadedScenes<CameraController>();
    }

    public override void Activate(AbstractSwitch activator)
    {        
        cameraInScene.FollowDistance = newFollowDistance;
    }

    public override void Deactivate(AbstractSwitch activator)
    {
    }

    public override bool IsActive => false;
}
