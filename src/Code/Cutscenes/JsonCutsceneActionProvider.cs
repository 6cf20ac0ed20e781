/*
 * Maps an action's "Type" string to a concrete cutscene action class and deserialises the JObject
 * into it. Both JSON converters call GetActionForJObject, so a new action type only needs a case
 * here.
 */
using System;
using Assets.Code.Cutscenes.Actions;
using Newtonsoft.Json.Linq;

namespace Assets.Code.Cutscenes
{
	public static class JsonCutsceneActionProvider
	{
		public static ICutsceneAction GetActionForJObject(string type, JObject jo)
		{
			// The match is exact and case-sensitive, so "pause" falls to the default branch and
			// throws.
			switch(type)
			{
				case "ActivateTrigger":
                    return GetActionFromJObject<ActivateTriggerAction>(jo);
				case "PanToObject":
					return GetActionFromJObject<PanToObjectAction>(jo);
				case "PanToPlayer":
					return GetActionFromJObject<PanToPlayerAction>(jo);
				case "Pause":
					return GetActionFromJObject<PauseAction>(jo);
				case "DialogueBox":
					return GetActionFromJObject<DialogueAction>(jo);
				case "Fade":
					return GetActionFromJObject<FadeAction>(jo);
				case "CharacterMovement":
					return GetActionFromJObject<CharacterMovementAction>(jo);
				case "PlayerMovement":
					return GetActionFromJObject<PlayerMovementAction>(jo);
				case "CompositeAction":
					return GetActionFromJObject<CompositeAction>(jo);
				default:
                    throw new ApplicationException("Error deserialising cutscene config JSON: unknown type \"" + type + "\"");
			}
		}

		/// <summary>
		/// Any deserialisation failure that yields null becomes an ApplicationException naming the
		/// action type, so a missing action never reaches the cutscene.
		/// </summary>
		static private TAction GetActionFromJObject<TAction>(JObject jo)
        {
			var action = jo.ToObject<TAction>();

			if (action == null)
			{
                throw new ApplicationException("Error deserialising " + typeof(TAction).Name + " from JSON.");
			}

			return action;
        }		
	}
}
