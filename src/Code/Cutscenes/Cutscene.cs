using UnityEngine;
using RSG;
using RSG.Factory;
using RSG.Scene.Query;

//The root data structure of a cutscene.
public class CutsceneData
{
	//Contains every action in the cutscene sequence, it is processed in a linear sequence.
	public ICutsceneAction[] Sequence;
}

/// <summary>
/// Plays the actions one at a time: each frame only the current action is updated, and the next one
/// starts once it reports Finished.
/// </summary>
public class Cutscene
{
	public enum Status
	{
		Running,
		Finished
	}

	//The current index of the player in the sequence.
	private int currentActionIndex;
	
	//Flag determining if the sequence is currently being played.
	private bool playing;
	public bool Playing
	{
		get { return this.playing; }
        private set { this.playing = value; }
	}	

	private ICutsceneAction[] sequence;
	private Player player;

	public Cutscene( CutsceneData data )
	{
		this.sequence = data.Sequence;

		// A Player must already be in a loaded scene when the cutscene is built.
		this.player = Utils.ExpectComponentInLoadedScenes<Player>();
	}

	public void BeginSequence(bool setCinematic, bool freezeCamera)
	{
		//An empty sequence has nothing to play.
		if ( this.sequence.Length == 0 )
		{
			// An empty sequence returns before touching the camera or cinematic flag, so Playing
			// stays false.
			return;
		}

		//Begin playing the cutscene by going to the first action
		MoveToAction(0);

		//Set camera to freezes, does not follow player if true
		if(freezeCamera)
		{
			CameraController.Instance.FollowPlayer = false;
		}

		//Set player or cinematic shader effect
		if(setCinematic)
		{
			player.SetCinematicFlag (true);
		}
		else
		{
			player.SetCinematicFlag (false);
		}

		this.Playing = true;
	}

	public void Update( float deltaTime )
	{
		if ( this.Playing )
		{
			Status status = this.sequence[this.currentActionIndex].Update(deltaTime);

			//If the current action in the sequence is finished, move to the next action.
			if ( status == Status.Finished )
			{
				// The next action is initialised this frame but first updated on the next one.
				this.MoveToAction(this.currentActionIndex + 1);
			}
		}
	}

	private void MoveToAction( int index )
	{
		//If the next action goes out of the bounds of the array, finish the cutscene.
		if ( index < 0 || index >= this.sequence.Length )
		{
			// Running past the last action ends playback and undoes what BeginSequence set on the
			// camera and player.
			this.FinishSequence();
		}
		else
		{
			//Initialise the new action.
			this.sequence[index].Init();
			this.currentActionIndex = index;
		}
	}

	private void FinishSequence()
	{
		this.Playing = false;

		CameraController.Instance.FollowPlayer = true;

		player.SetCinematicFlag (false);
	}
}
