/*
 * A cutscene step that finds a Trigger by selector and activates it once during Init. It then
 * reports finished on its first Update.
 */
using System;
using RSG;
using RSG.Scene.Query;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Cutscenes.Actions
{
	public class ActivateTriggerAction : ICutsceneAction
	{
		public string ObjectSelector { get; set; }
		[Dependency]
		public ISceneQuery SceneQuery { get; set; }

		public void Init()
		{
			if (String.IsNullOrEmpty(ObjectSelector))
			{
				throw new ApplicationException("ActivateTriggerAction: Tried to activate a trigger but none was specified.");
			}

			// Runs after the selector check, so a missing selector fails before any dependency is
			// looked up.
			App.ResolveDependencies(this);

			var trigger = SceneQuery.ExpectComponent<Trigger>(ObjectSelector);
			trigger.Activate(null);
		}

		public Cutscene.Status Update(float deltaTime)
		{
			return Cutscene.Status.Finished;
		}
	}
}
