/*
 * Base type for scene behaviours that switches turn on and off. Activate and Deactivate receive
 * the switch that caused the call, which can be null: callers in this code often pass null. In the
 * Unity editor, OnDrawGizmos draws an icon at each trigger's position, and subclasses may override
 * it.
 */
using UnityEngine;

public abstract class Trigger : MonoBehaviour
{
	public abstract void Activate(AbstractSwitch activator);
	public abstract void Deactivate(AbstractSwitch activator);
	public abstract bool IsActive { get; }

	protected virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon (transform.position, "fa-file-code-o_64_0_ffffff_none.png", true);
	}
}
