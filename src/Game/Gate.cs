/*
 * Drives a gate that opens and closes by playing one "Opening" animation forward or backward,
 * switching its nav mesh obstacle at once and its collider after a timed delay. Start resolves
 * injected dependencies, then restores the last saved open or closed state through the persistence
 * manager, falling back to beginOpen when nothing is saved or persistence is off. Each Open or
 * Close records the new state when persistState is set and plays the matching sound if an
 * AudioSource is present.
 */
using UnityEngine;
using RSG;

public class Gate : MonoBehaviour 
{
	private enum State
	{
		Open,
		Closed
	}
	
	new private Animation animation;
	new private Collider collider;
	private NavMeshObstacle navMeshObstacle;
	
	[SerializeField]
	private bool beginOpen;

    [Tooltip("Should the gate remember whether it was open or closed when we switch scenes.")]
    [SerializeField]
    private bool persistState = true;

	private AudioSource gateAudioSource;
	public AudioClip gateOpenSound;
	public AudioClip gateCloseSound;

	public bool IsOpen { get; private set; }

	[Dependency]
	public IPersistenceManager PersistenceManager { get; set; }

	[Dependency]
	public IPromiseTimer PromiseTimer { get; set; }

	void Start () 
	{
		App.ResolveDependencies(this);

		animation = GetComponentInChildren<Animation>();

		navMeshObstacle = Utils.ExpectComponent<NavMeshObstacle>(gameObject);

		gateAudioSource = GetComponent<AudioSource>();

		if (animation == null)
			Debug.LogError("Gate must have an animation on it in order to open and close", this);

		collider = GetComponent<Collider>();
		if (collider == null)
			Debug.LogError("Gate must have a collider on it", this);

		if (persistState)
		{
            InitFromSavedState();
        }
        else if (beginOpen)
        {
			OpenInstantly();
		}
	}

    private void InitFromSavedState()
    {
        State state;
        var found = PersistenceManager.TryGetEntryForObject("Gate", gameObject, out state);
        if (found)
        {
            switch (state)
            {
                case State.Open:
                    OpenInstantly();
                    break;
                case State.Closed:
                    Close();
                    break;
            }
        }
        else if (beginOpen)
        {
            OpenInstantly();
        }
    }

    public void Open()
	{
		if (IsOpen)
			return;

		animation.Play("Opening");
		
		// Undoes the -1 speed that Close leaves on the clip.
		animation["Opening"].speed = 1f;
		IsOpen = true;

		navMeshObstacle.enabled = false;

		// The collider stays solid until 56% of the clip has played, e.g. 1.12 s of a 2 s clip.
		PromiseTimer.WaitFor(animation["Opening"].length * 0.56f).Then(() =>
        {
            collider.enabled = false;
        });

        if (persistState)
        {
            SaveState(State.Open);
        }

		if (gateAudioSource != null)
		{
			gateAudioSource.clip = gateOpenSound;
			gateAudioSource.Play ();
		}

	}

	public void Close()
	{
		if (!IsOpen)
			return;

		animation.Play("Opening");
		
		// Starting at the clip's end with speed -1 plays it backward.
		animation["Opening"].time = animation["Opening"].length;
		animation["Opening"].speed = -1f;
		
		IsOpen = false;

		navMeshObstacle.enabled = true;

		// After 44% of the reversed playback, the gate stands where opening turned the collider
		// off.
		PromiseTimer.WaitFor(animation["Opening"].length * 0.44f).Then(() =>
        {
            collider.enabled = true;
        });

        if (persistState)
        {
            SaveState(State.Closed);
        }

		if (gateAudioSource != null)
		{
			gateAudioSource.clip = gateCloseSound;
			gateAudioSource.Play ();
		}

	}

	private void OpenInstantly()
	{
		Open();
		// Skips to the clip's end so the gate appears fully open at once, while Open still runs
		// its collider timer and saves the state.
		animation["Opening"].time = animation["Opening"].length;
	}

    private void SaveState(State state)
    {
        PersistenceManager.RecordEntryForObject("Gate", gameObject, state);
    }
}
