/*
 * Walks a cutscene character in a straight line toward an object located by scene query, holding
 * an optional animator bool true while walking. Init must run first. It validates both selectors,
 * resolves SceneQuery, fixes the destination once and starts the animation. Update is then called
 * each frame. It returns Running until the character is within 0.1 units, then clears the bool and
 * returns Finished.
 */
using System;
using RSG.Scene.Query;
using UnityEngine;

namespace Assets.Code.Cutscenes.Actions
{
	public class CharacterMovementAction : ICutsceneAction
	{
		public string CharacterSelector { get; set; }
		public string AnimationBoolean { get; set; }
		public string ObjectSelector { get; set; }
		public float MovementSpeed { get; set; }
		public bool MoveUpOrDown { get; set; }
		[RSG.Dependency]
		public ISceneQuery SceneQuery { get; set; }
		private static readonly float marginOfErrorDistance = 0.1f;

		private Transform characterTransform;
		private Transform objectTransform;
		private Vector3 destination;
		private Animator characterAnimator;

		/// <summary>
		/// Cleared on arrival, so later Update calls no longer turn the character.
		/// </summary>
		private bool lookAtDestination = true;

		public void Init()
		{
			if (String.IsNullOrEmpty(CharacterSelector))
			{
				throw new ApplicationException("CharacterMovementAction: Tried to move a character but none was specified.");
			}

			if (String.IsNullOrEmpty(ObjectSelector))
			{
				throw new ApplicationException("CharacterMovementAction: Tried to move a character but no destination object was specified.");
			}

			// Resolved after the selector checks; the SceneQuery lookups below depend on it.
			App.ResolveDependencies(this);

			characterTransform = SceneQuery.ExpectComponent<Transform>(CharacterSelector);
			objectTransform = SceneQuery.ExpectComponent<Transform>(ObjectSelector);

			//decide whether or not we want to consider the height of the object in the character's movement
			if (MoveUpOrDown)
			{
				destination = objectTransform.position;
			}
			else
			{
				// Keeps the character's own height, so it walks level toward the object's X and Z.
				destination = new Vector3(objectTransform.position.x, characterTransform.position.y, objectTransform.position.z);
			}

			// An Animator is required even when AnimationBoolean is empty.
			characterAnimator = characterTransform.GetComponent<Animator>();
			if (characterAnimator == null)
			{
				throw new ApplicationException("CharacterMovementAction: No Animator component is attached to the specified character.");
			}

			if (string.IsNullOrEmpty(AnimationBoolean))
			{
				Debug.Log("CharacterMovementAction: Tried to find an animation boolean but none was specified. Continuing action without animation.");
			}
			else
			{
				characterAnimator.SetBool(AnimationBoolean, true);
			}
		}

		public Cutscene.Status Update(float deltaTime)
		{
			if (lookAtDestination)
			{
				characterTransform.LookAt(destination);
			}

			// Uses Time.deltaTime, not the deltaTime argument. At speed 2 and a 0.02 s frame, the
			// step is 0.04. MoveTowards never overshoots the destination.
			float step = MovementSpeed * Time.deltaTime;
			characterTransform.position = Vector3.MoveTowards(characterTransform.position, destination, step);

			if (Vector3.Distance(characterTransform.position, destination) <= marginOfErrorDistance)
			{
				lookAtDestination = false;
				if (!string.IsNullOrEmpty(AnimationBoolean))
				{
					characterAnimator.SetBool(AnimationBoolean, false);
				}

				return Cutscene.Status.Finished;
			}

			return Cutscene.Status.Running;
		}
	}
}
