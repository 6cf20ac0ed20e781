/*
 * Base for switches that pass activation and deactivation on to a list of triggers. It keeps an
 * enabled flag and, optionally, the switch's last state in the persistence manager, keyed per game
 * object. Start resolves the injected services, which every other member relies on, then replays
 * any saved state once the split scene is ready. Activate and Deactivate check their direction
 * flag and Enabled, record the new state when persisting, and notify each non-null trigger.
 */
using UnityEngine;
using RSG;

// Switch component
//
// A switch represents a side-effect inducing event in the game. It often uses a set of triggers to enable an effect in the game.
// A switch could be the destroying of a tollgate structure, or opening of a door
public abstract class AbstractSwitch : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Objects to trigger when the switch is activated or deactivated")]
    private Trigger[] triggers;

    public bool ableToTurnActive = true;
    /// <summary>
    /// Off by default, so Deactivate does nothing unless this is turned on here or in the
    /// inspector.
    /// </summary>
    public bool ableToTurnInactive = false;

    [SerializeField]
    [Tooltip("Persiste the state of the switch between scene changes.")]
    private bool persistState;

    [SerializeField]
    private bool canOnlyTriggerOnce;

    [Dependency]
    public IPersistenceManager PersistenceManager { get; set; }

    [Dependency]
    public IPromiseTimer PromiseTimer { get; set; }

    [Dependency]
    public ISplitSceneManager SplitSceneManager { get; set; }

    protected bool Enabled
    {
        get
        {
            // A switch with no saved entry counts as enabled.
            if (PersistenceManager.TryGetEntryForObject<bool>("SwitchEnabled", gameObject, out bool enabled))
            {
                return enabled;
            }
            else
            {
                return true;
            }
        }
        set
        {
            PersistenceManager.RecordEntryForObject("SwitchEnabled", gameObject, value);
        }
    }

    void Start()
    {
        App.ResolveDependencies(this);

        if (persistState)
        {
            InitFromSavedState();
        }
    }

    void InitFromSavedState()
    {
        PromiseTimer.WaitUntil(t => SplitSceneManager.SceneReady).Then(() =>
        {
            if (PersistenceManager.TryGetEntryForObject<bool>("Switch", gameObject, out bool state))
            {
                // Re-enabled before the replay so a one-shot switch that was used earlier can
                // restore its effect; the replay then disables it again.
                Enabled = true;
                if (state)
                {
                    Activate();
                }
                else
                {
                    Deactivate();
                }
            }
        });
    }

    public virtual void Activate()
    {
        if (ableToTurnActive && Enabled)
        {
            if (canOnlyTriggerOnce)
            {
                // Cleared before the triggers run, so the first accepted activation or
                // deactivation uses up a one-shot switch.
                Enabled = false;
            }

            if (persistState)
                PersistenceManager.RecordEntryForObject("Switch", gameObject, true);
            foreach (var t in triggers)
            {
                if (t != null)
                    t.Activate(this);
            }
        }
    }

    public virtual void Deactivate()
    {
        if (ableToTurnInactive && Enabled)
        {
            if (canOnlyTriggerOnce)
            {
                Enabled = false;
            }

            if (persistState)
                PersistenceManager.RecordEntryForObject("Switch", gameObject, false);
            foreach (var t in triggers)
            {
                if (t != null)
                    t.Deactivate(this);
            }
        }
    }
}
