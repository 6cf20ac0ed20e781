/*
 * Builds a combat encounter from each JSON config when the scene starts, using the injected
 * factory, and then updates every encounter once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using RSG;
using UnityEngine;

class EncounterController : MonoBehaviour {
#pragma warning disable 649
    public TextAsset[] encounterConfigs;
#pragma warning restore

    IList<CombatEncounter> activeEncounters = new List<CombatEncounter>();

    [Dependency] public IFactory Factory { get; set; }

    void Start() {
        // Fills Factory, which the loop below needs, so this call must come first.
        App.ResolveDependencies(this);

        foreach(var encounterConfig in encounterConfigs) {
            // Wave triggers are read through the custom converter, and the asset name is passed to
            // the factory together with the parsed data.
            var data = JsonConvert.DeserializeObject<CombatEncounterData>(encounterConfig.text, new CombatWaveTriggerConverter());
            activeEncounters.Add(Factory.Create<CombatEncounter>("CombatEncounter", encounterConfig.name, data));
        }
    }

    void Update() {
        foreach(var encounter in activeEncounters) {
            encounter.Update();
        }
    }
}
