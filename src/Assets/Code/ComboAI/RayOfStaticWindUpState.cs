/*
 * Drives a two-phase windup before the static ray. StartWindup stores both durations and the start
 * time. Each OnUpdate call then tracks the player during the windup and plays the flash animation,
 * lens flare and clip during the delay that follows. After the delay it stops all three and
 * switches to RayOfStaticState.
 */
using RSG;
using UnityEngine;

public class RayOfStaticWindUpState : AbstractState
{
    private float windupDuration;
    private float startingTime;
    private float delayDuration;
    private bool lensFlareShot;

    public void StartWindup(float windupDuration, float delayDuration)
    {
        this.windupDuration = windupDuration;
        startingTime = Time.time;
        this.delayDuration = delayDuration;
    }

    public void OnUpdate(Transform sniperTransform, Player player, AudioSource audioSource, AudioClip audioClip, Animator animator, ParticleSystem lensFlare)
    {
        if (Time.time < startingTime + windupDuration)
        {
            sniperTransform.LookAt(player.transform.position);
        }
        else if (Time.time > startingTime + delayDuration + windupDuration)
        {
            audioSource.Stop();
            animator.SetBool("Flash", false);
            lensFlare.Stop();
            // Clearing the flag lets the next windup play the lens flare again.
            lensFlareShot = false;
            ChangeState(typeof(RayOfStaticState).Name);
        }
        // Delay phase: with windup 1 and delay 0.5 starting at time 10, this runs between 11 and
        // 11.5. The flag starts the lens flare once per windup, and the clip is restarted only
        // when the source is idle.
        if ((Time.time > startingTime + windupDuration) && Time.time < startingTime + delayDuration + windupDuration)
        {
            animator.SetBool("Flash", true);

            if (!lensFlareShot)
            {
                lensFlare.Play();
                lensFlareShot = true;
            }

            if (!audioSource.isPlaying)
            {

                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }
    }
}
