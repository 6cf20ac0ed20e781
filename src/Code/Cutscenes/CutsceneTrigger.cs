using UnityEngine;
using Newtonsoft.Json;
using System;
using Assets.Code.Cutscenes;

public class CutsceneTrigger : Trigger
{
	[SerializeField, Tooltip("The JSON file containing the configuration for this cutscene.")]
	private TextAsset cutsceneConfigJSON;

	private Cutscene cutscene;

	[SerializeField]
	private bool lockCharacterMovement = true;

	/// <summary>
	/// Determines whether we are going to continue to update the camera position depending
	/// on where it is in the cutscene.
	/// </summary>
	[SerializeField]
	private bool freezeCamera = true;

	private void Start()
	{
		if ( this.cutsceneConfigJSON == null )
		{
			Debug.LogError("CutsceneTrigger \"" + this.gameObject.name + "\" could not load because it has no cutscene config assigned.", this);
			return;
		}
	
		JsonSerializerSettings settings = new JsonSerializerSettings();	//Create a new serialiser setting, allowing use of the Cutscene Converter.
		settings.Converters.Add(new CutsceneConverter());				//Add the converter into the setting.

		CutsceneData data = JsonConvert.DeserializeObject<CutsceneData>(this.cutsceneConfigJSON.text, settings);
		this.cutscene = new Cutscene(data);
	}

	private void Update()
	{
		if ( this.cutscene != null )
		{
			this.cutscene.Update(Time.deltaTime);
		}
	}
	
	public override bool IsActive
	{
		get { return this.cutscene != null ? this.cutscene.Playing : false; }
	}
	
	public override void Activate(AbstractSwitch activator)
	{
		if ( this.cutscene != null && !this.cutscene.Playing )
		{
			this.cutscene.BeginSequence(this.lockCharacterMovement, this.freezeCamera);
		}
	}
	
	public override void Deactivate(AbstractSwitch activator)
	{
		//Do nothing
	}
}
