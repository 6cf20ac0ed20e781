/*
 * Makes a flower that is destroyed by the first hit. Start caches the components that DealDamage
 * needs, so DealDamage relies on Start having run.
 */
using UnityEngine;

[RequireComponent(typeof(HealthOrbDropper))]
public class CuttableFlower : MonoBehaviour, IHittable
{
	private CapsuleCollider flowerCollider;
	private Animator flowerAnimator;

	public AudioClip cutSound;
	private AudioSource flowerAudioSource;

	private HealthOrbDropper hpOrbDropper;

    // Use this for initialization
    void Start()
    {
		flowerCollider = Utils.ExpectComponent<CapsuleCollider>(this.gameObject);
		flowerAudioSource = Utils.ExpectComponent<AudioSource>(this.gameObject);
		flowerAnimator = Utils.ExpectComponent<Animator>(this.gameObject);
		hpOrbDropper = Utils.ExpectComponent<HealthOrbDropper>(this.gameObject);
    }

	public void DealDamage(float damageToDeal, IAttacker attacker)
	{
		flowerAudioSource.clip = cutSound;
		flowerAudioSource.Play();
		// Turning the collider off at once stops further hits before Destroy takes effect at the
		// end of the frame.
		flowerCollider.enabled = false;
		// Orbs are spawned along the flower's up direction.
		hpOrbDropper.randomChanceToSpawnHpOrbs(this.transform.up);
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Flowers do nothing on knockback; the method only fills the IHittable contract.
	/// </summary>
	public void KnockBack(IAttacker attacker)
	{

	}
}
