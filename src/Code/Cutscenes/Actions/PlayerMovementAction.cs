using UnityEngine;
using Assert = UnityEngine.Assertions.Assert;
using RSG;
using RSG.Scene.Query;
using RSG.Factory;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Assets.Code.Cutscenes.Actions
{	
	public class PlayerMovementAction : ICutsceneAction
	{
		private Transform playerTransform;
		private Transform objectTransform;
		private Vector3 destination; //Will save the destination position
		
		private Animator playerAnimator;

		private Boolean lookAtDestination = true;
		[RSG.Dependency]
		public ISceneQuery SceneQuery { get; set; }

		[RSG.Dependency]
		public IPlayerManager PlayerManager { get; set; }

		public string ObjectSelector
		{
			get;
			set;
		}

		public float MovementSpeed 
		{
			get;
			set;
		}

		public void Init()
		{
			if (String.IsNullOrEmpty(this.ObjectSelector))
			{
				throw new ApplicationException("CharacterMovementAction: Tried to move a character but no destination object was specified.");
			}

			//Setup scene query and player manager for the action.
			App.ResolveDependencies(this);

			//The playerTransform component tells us where the player is in the environment.
			playerTransform = this.PlayerManager.Player.transform;

			//The object selector specifies the desired position that the player need to navigate to.
			this.objectTransform = SceneQuery.ExpectComponent<Transform>(this.ObjectSelector);

			//recalculte destination so it remains on the same y axis as the player
			this.destination = new Vector3(this.objectTransform.position.x, this.playerTransform.position.y, this.objectTransform.position.z);

			//Set animations to running
			playerAnimator = this.PlayerManager.Player.GetComponent<Animator>();
			playerAnimator.SetBool("Running", true);
		}
		
		public Cutscene.Status Update( float deltaTime )
		{
			if (lookAtDestination) {
				playerTransform.LookAt (destination);
			}
		    float step = MovementSpeed * Time.deltaTime; // calculate distance to move

			//Move player to destination
			playerTransform.position =  Vector3.MoveTowards(playerTransform.position, this.destination, step);

			//When the player has reached the wanted destination, the action comes to a finished stage  
			if (playerTransform.position.x == destination.x && playerTransform.position.z == destination.z) {

				//Statement so that the player cannot look at another object after reaching the destination
				lookAtDestination = false;

				//Set the player running animatino to false again
				playerAnimator.SetBool ("Running", false);
				return Cutscene.Status.Finished;
			} else {
				return Cutscene.Status.Running;
			}
		}
	}
}
