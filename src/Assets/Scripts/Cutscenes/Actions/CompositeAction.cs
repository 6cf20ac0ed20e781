/*
 * A cutscene step that runs several sub-actions side by side. Init starts each one, and each
 * Update call advances all of them. The step reports finished only when every sub-action finishes
 * in the same call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Assets.Code.Cutscenes.Actions
{
	public class CompositeAction : ICutsceneAction
	{
		[JsonConverter(typeof(CutsceneArrayConverter))]
		public IEnumerable<ICutsceneAction> Actions { get; set; }

		public void Init()
		{
			if (!Actions.Any())
			{
				throw new ApplicationException("CompositeAction must have at lease one sub-action.");
			}

			foreach (var action in Actions)
			{
				action.Init();
			}
		}

		public Cutscene.Status Update(float deltaTime)
		{
			var allFinished = true;

			// Sub-actions that already finished still get Update on later calls, because none are
			// skipped.
			foreach (var action in Actions)
			{
				if (action.Update(deltaTime) != Cutscene.Status.Finished)
				{
					allFinished = false;
				}
			}

			return allFinished ? Cutscene.Status.Finished : Cutscene.Status.Running;
		}
	}
}
