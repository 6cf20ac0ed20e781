/*
 * A cutscene step that loads a text file and an optional portrait from Resources. In Init it hands
 * them, with the character name, to the scene's TextBox. It then drives the text box each frame
 * until the box no longer reports being set up.
 */
using System;
using UnityEngine;

namespace Assets.Code.Cutscenes.Actions
{
	public class DialogueAction: ICutsceneAction
	{
		/// <summary>
		/// Found in Init and reused by Update, so Update depends on Init having run first.
		/// </summary>
		private TextBox textBox;
		public string CharacterName;
		public string CharacterPortraitFileName;
		public string TextFileFileName;
		private Sprite CharacterPortrait;
		private TextAsset TextFile;

		public void Init()
		{
			textBox = Utils.ExpectComponentInLoadedScenes<TextBox>();

			// A missing portrait name is only logged. The check below throws only when a name was
			// given but nothing loaded.
			if (string.IsNullOrEmpty(CharacterPortraitFileName))
			{
				Debug.Log("DialogueAction: No character portrait file name given. Removing character portrait for this dialogue - Was this intentional?");
			}

			if (string.IsNullOrEmpty(TextFileFileName))
			{
				throw new ApplicationException("DialogueAction: No text file file name given.");
			}

			CharacterPortrait = Resources.Load<Sprite>(CharacterPortraitFileName);

			if (CharacterPortrait == null && !string.IsNullOrEmpty(CharacterPortraitFileName))
			{
				throw new ApplicationException("DialogueAction: Could not load character sprite from resources: \"" + CharacterPortraitFileName + "\"");
			}

			TextFile = Resources.Load<TextAsset>(TextFileFileName);

			if (TextFile == null)
			{
				throw new ApplicationException("DialogueAction: Could not load text file from resources: \"" + TextFileFileName + "\"");
			}

			textBox.SetUpTextBox(CharacterName, CharacterPortrait, TextFile.text);

			Debug.Log("Cutscenes: Initializing TextBox for " + CharacterName + ", using " + TextFileFileName + ".");
		}

		public Cutscene.Status Update(float deltaTime)
		{
			textBox.UpdateText();
			textBox.HideWhenFinished(false, null);

			// This step ends once the text box reports it is no longer set up; until then it keeps
			// returning Running.
			if (!textBox.HasTextBoxBeenSetup())
			{
				return Cutscene.Status.Finished;
			}

			return Cutscene.Status.Running;
		}
	}
}
