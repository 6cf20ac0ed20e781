/*
 * Hides its game object when a switch fires. If persistState is set, it also records the hiding
 * under a global key built from the scene name, the object name and "/Destroyed". On Start it
 * resolves its injected services, then reads the same key to hide an object recorded earlier.
 */
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DestroySelfTrigger : Trigger
{
    [SerializeField]
    [Tooltip("Whether the state of the object will persist when leaving and re-entering the scene.")]
    private bool persistState = true;

    private static readonly string destroyedTriggerString = "/Destroyed";

    [Dependency]
    public IPersistenceManager PersistenceManager { get; set; }

    [Dependency]
    public ISplitSceneManager SplitSceneManager { get; set; }

    void Start()
    {
        // Dependencies must be resolved before InitFromSavedState uses them.
        App.ResolveDependencies(this);

        if (persistState)
        {
            InitFromSavedState();
        }
    }

    public override void Activate(AbstractSwitch activator)
    {
        if (persistState)
        {
            // Saving uses the active scene's name while loading uses
            // SplitSceneManager.NewSceneName, so both must name the same scene for the entry to be
            // found.
            PersistenceManager.RecordEntryGlobal(SceneManager.GetActiveScene().name + "/" + gameObject.name + destroyedTriggerString, true);
        }
        // The object is deactivated rather than destroyed, so this component stops receiving
        // updates.
        gameObject.SetActive(false);
    }

    public override void Deactivate(AbstractSwitch activator)
    {
    }

    public override bool IsActive => false;

    void InitFromSavedState()
    {
        // If the object was destroyed in this scene (since last entering), destroy it
        if (PersistenceManager.TryGetEntry(SplitSceneManager.NewSceneName + "/" + gameObject.name + destroyedTriggerString, out bool destroyed))
        {
            if (destroyed)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
