using UnityEngine;

namespace Assets.Code.Triggers
{
    /// <summary>
    /// Switches a GameObject's active state. The active field picks the state that Activate
    /// applies, and Deactivate applies the opposite one. With active false, Activate hides the
    /// object and Deactivate shows it. IsActive reports the object's activeSelf and not which of
    /// the two was applied last.
    /// </summary>
    public class SetActiveTrigger : Trigger
    {
        [SerializeField] private bool active;
        [SerializeField] private GameObject objectToActivate;

        #region implemented abstract members of Trigger

        public override bool IsActive
        {
            get { return objectToActivate.activeSelf; }
        }

        public override void Activate(AbstractSwitch activator)
        {
            // Only calls SetActive when the state actually has to change.
            if (IsActive != active)
            {
                objectToActivate.SetActive(active);
            }
        }

        public override void Deactivate(AbstractSwitch activator)
        {
            if (IsActive == active)
            {
                objectToActivate.SetActive(!active);
            }
        }

        #endregion
    }
}
