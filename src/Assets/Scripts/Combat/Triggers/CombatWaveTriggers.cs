/*
 * Defines the conditions that decide whether a combat wave may begin, and a JSON converter that
 * builds the right condition object from its "Type" field. Each condition answers a yes-or-no
 * Check for the current wave. The timer and defeat-count conditions read that wave's own counters.
 * The collision and remaining-enemy conditions query the loaded scene instead.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class StartImmediatelyTrigger : ICombatWaveTrigger {
    public string Type { get; set; }

    public bool Check(CombatWave currentWave) {
        return true;
    }
}

public class TimerWaveTrigger : ICombatWaveTrigger {
    public string Type { get; set; }
    public float Time { get; set; } = 0;

    public bool Check(CombatWave currentWave) {
        // Passes once the wave's elapsed time reaches Time; for example, with Time 5, an
        // ElapsedTime of 4.9 fails and 5.0 passes.
        return currentWave.ElapsedTime >= Time;
    }
}

public class CollisionEnterWaveTrigger : ICombatWaveTrigger {
    public string Type { get; set; }
    public string Collider { get; set; }

    private PlayerCollisionTrigger playerCollisionTrigger;
    /// <summary>
    /// Finds the component named by Collider on first use and caches it for later Checks. If the
    /// lookup throws, the error is rethrown with a hint about scene setup and nothing is cached, so
    /// the next Check searches again.
    /// </summary>
    private PlayerCollisionTrigger PlayerCollisionTrigger {
        get {
            if(playerCollisionTrigger == null) {
                try {
                    playerCollisionTrigger = Utils.ExpectComponentInLoadedScenes<PlayerCollisionTrigger>(Collider);
                }
                catch(Exception e) {
                    throw new ApplicationException($"Could not find collision trigger \"{Collider}\". Make sure that an object with that name exists in the scene and that it has a PlayerCollisionTrigger component and a collider on it.", e);
                }
            }

            return playerCollisionTrigger;
        }
    }

    public bool Check(CombatWave currentWave) {
        return PlayerCollisionTrigger.IsPlayerInsideTrigger();
    }
}

public class PreviousWaveCompleteTrigger : ICombatWaveTrigger {
    public string Type { get; set; }
    public int MinimumEnemiesDefeated { get; set; }

    public bool Check(CombatWave currentWave) {
        // Passes once EnemiesDefeated reaches the minimum; for example, a minimum of 3 fails at 2
        // defeated and passes at 3.
        return currentWave.EnemiesDefeated >= MinimumEnemiesDefeated;
    }
}

public class EnemiesRemainingTrigger : ICombatWaveTrigger {
    public string Type { get; set; }

    public int EnemiesRemainingToTriggerAt { get; set; }

    private int enemiesInScene;

    public bool Check(CombatWave currentWave) {
        // Searches the scene for Enemy components on every Check rather than caching. With a
        // threshold of 2, three enemies fail and two pass.
        var enemies = UnityEngine.Object.FindObjectsOfType<Enemy>();
        enemiesInScene = enemies.Length;
        return enemiesInScene <= EnemiesRemainingToTriggerAt;
    }
}

internal class CombatWaveTriggerConverter : JsonConverter {
    public
    override
    bool CanConvert(Type objectType) {
        return objectType == typeof(ICombatWaveTrigger);
    }

    public
    override
    object ReadJson(
        JsonReader reader,
        Type objectType,
        object existingValue,
        JsonSerializer serializer) {
        // Loads the whole object first so "Type" can be read before the concrete class is chosen.
        // An unrecognised Type makes the result null rather than throwing.
        var jObject = Newtonsoft.Json.Linq.JObject.Load(reader);
        switch(jObject["Type"].Value<string>()) {
            case "Timer": return jObject.ToObject<TimerWaveTrigger>();
            case "CollisionEnter": return jObject.ToObject<CollisionEnterWaveTrigger>();
            case "PreviousWaveComplete": return jObject.ToObject<PreviousWaveCompleteTrigger>();
            case "EnemiesRemaining": return jObject.ToObject<EnemiesRemainingTrigger>();
            case "StartImmediately": return jObject.ToObject<StartImmediatelyTrigger>();
            default: return null;
        }
    }

    /// <summary>
    /// Returning false keeps the serializer from using this converter when writing, so WriteJson is
    /// reached only by a direct call.
    /// </summary>
    public override bool CanWrite {
        get { return false; }
    }

    public override void WriteJson(
        JsonWriter writer,
        object value,
        JsonSerializer serializer) {
        throw new NotSupportedException("Writing combat wave triggers is not supported.");
    }
}
