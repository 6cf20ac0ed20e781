/*
 * Plays a camera pan to a chosen object when activated, with an optional sound, and puts the
 * player into cinematic mode.
 */
using UnityEngine;

public class CameraPanTrigger : Trigger
{
    [SerializeField]
    private GameObject objectToPanTo;

    [SerializeField]
    private float panInDuration;

    [SerializeField]
    private float waitOnTargetDuration;

    [SerializeField]
    private AudioClip clipToPlay;

    public override void Activate(AbstractSwitch activator)
    {
        Player player = Utils.ExpectComponentInLoadedScenes<Player>();
        CameraController.Instance.ShowCameraPan(panInDuration, waitOnTargetDuration, objectToPanTo);
        if (clipToPlay != null)
        {
            // Started on the camera controller so the sound coroutine keeps running after this
            // object is destroyed below.
            CameraController.Instance.StartCoroutine(CameraController.Instance.PlayPanSound(panInDuration, clipToPlay));
        }
        else
        {
            Debug.Log("CameraPanTrigger: No audio clip to play here. Was this deliberate?");
        }
        player.SetCinematicFlag(true);
        // Destroying itself makes the pan happen only once.
        Destroy(gameObject);
    }

    public override void Deactivate(AbstractSwitch activator)
    {
    }
    public override bool IsActive => false;
}
