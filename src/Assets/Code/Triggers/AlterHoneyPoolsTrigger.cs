/*
 * Toggles honey pools when a switch fires. It acts either on every non-independent HoneyPool found
 * in the scene at Start or on one linked independent pool. Activate and Deactivate both call
 * RaiseOrLower, so each switch change flips the affected pools. A bad configuration throws
 * ApplicationException.
 */
using UnityEngine;

public class AlterHoneyPoolsTrigger : Trigger
{
    private HoneyPool[] honeyPools;
    [SerializeField]
    private bool triggerForIndependentHoneyPool;
    [SerializeField]
    private HoneyPool independentHoneyPool;

    // Use this for initialization
    void Start ()
    {
        // The pool list is gathered once here, so pools created later are not included. In
        // independent mode a missing link fails at Start rather than on first activation.
        if (!triggerForIndependentHoneyPool)
        {
            honeyPools = FindObjectsOfType<HoneyPool>();
        }
        else
        {
            if (independentHoneyPool == null)
            {
                throw new System.ApplicationException("AlterHoneyPoolsTrigger: No independent Honey Pool linked.");
            }
        }
    }

    public override void Activate(AbstractSwitch activator)
    {
        if (!triggerForIndependentHoneyPool)
        {
            foreach (HoneyPool pool in honeyPools)
            {
                if (!pool.IsIndependent())
                {
                    pool.RaiseOrLower();
                }
            }
        }
        else
        {
            // The independence check runs only on activation, and a linked pool that is not
            // independent throws here.
            if (independentHoneyPool.IsIndependent())
            {
                independentHoneyPool.RaiseOrLower();
            }
            else
            {
                throw new System.ApplicationException("AlterHoneyPoolsTrigger: Linked Honey Pool is not independent.");
            }
        }
    }

    public override void Deactivate(AbstractSwitch activator)
    {
        if (!triggerForIndependentHoneyPool)
        {
            foreach (HoneyPool pool in honeyPools)
            {
                if (!pool.IsIndependent())
                {
                    pool.RaiseOrLower();
                }
            }
        }
        else
        {
            independentHoneyPool.RaiseOrLower();
        }
    }
    public override bool IsActive => true;
}
