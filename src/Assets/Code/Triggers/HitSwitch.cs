using UnityEngine;

//A HitSwitch is a Switch which is activated by being hit by a projectile
//HitSwitches are a subclass of RenderableSwitches which means that it looks
//independent whether it is on or off (via its material) and has a number of
//triggers to which it can communicaite a message when switch state changes

public class HitSwitch : RenderableSwitch, IHittable
{
    public AudioClip onSound;
    public AudioClip offSound;
    private bool active;
	private Collider collider;

    [SerializeField]
	private bool colliderOnlyActiveWhileUp;

    private new void Awake()
    {
        base.Awake();
		collider = Utils.ExpectComponent<Collider>(gameObject);
    }

    public override void Activate()
    {
        active = true;
        GetComponent<AudioSource>().PlayOneShot(onSound);
        base.Activate();
		if (colliderOnlyActiveWhileUp)
		{
			collider.enabled = false;
		}
    }

    public override void Deactivate()
    {
        base.Deactivate();
        active = false;
        GetComponent<AudioSource>().PlayOneShot(offSound);
		if (colliderOnlyActiveWhileUp)
		{
			collider.enabled = true;
		}
	}

    public bool GetActive()
    {
        return active;
    }

    public void DealDamage(float damageToDeal, IAttacker attacker)
    {
        if (!active)
        {
            Activate();
        }
        else {
            Deactivate();
        }
    }

    public void KnockBack(IAttacker attacker)
    {
        
    }
}
