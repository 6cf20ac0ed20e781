using UnityEngine;

/// <summary>
/// Applies 99999 damage to every Enemy object that FindObjectsOfType returns at the moment of
/// activation; enemies created later are not affected.
/// </summary>
public class KillAllEnemiesTrigger : Trigger {
	public override bool IsActive {
		get {
			return false;
		}
	}
	public override void Activate (AbstractSwitch activator) {
		var enemies = FindObjectsOfType<Enemy>();
		foreach(var enemy in enemies) {
			enemy.DealDamage(99999);
		}
	}

	public override void Deactivate (AbstractSwitch activator) {
	}
}
