/*
 * Fans Unity's per-frame Update out to four subscriber events, called each frame in a fixed order.
 * Priority unpaused handlers run first, then regular handlers (skipped while paused), then slow
 * handlers about once per second of scaled time, then unpaused handlers. Each event starts with an
 * empty delegate, so it is never null before subscriptions and UnregisterNullsFrom can skip that
 * first entry. UnregisterAllNulls prunes handlers whose target is gone, including destroyed Unity
 * components.
 */
using UnityEngine;
using System;

namespace time
{
    public class Updater : MonoBehaviour
    {
        public delegate void UpdateHandler(float t);
        private event UpdateHandler OnUpdate = new UpdateHandler(delegate { });
        private event UpdateHandler OnUpdateSlow = new UpdateHandler(delegate { });
        private event UpdateHandler OnUpdateNoPause = new UpdateHandler(delegate { });
        private event UpdateHandler OnUpdateNoPausePriority = new UpdateHandler(delegate { });

        private float updateSlowTimer;
        private const float updateSlowThreshold_c = 1f;

        public void Update()
        {
            SignalSubscribers();
        }

        private void SignalSubscribers()
        {
            try
            {
                if (OnUpdateNoPausePriority != null)
                {
                    // Receives the unscaled delta, so these handlers keep running through pauses
                    // and run before everything else this frame.
                    OnUpdateNoPausePriority(Time.deltaTimeNoPause);
                }
                if (OnUpdate != null && !Time.IsPaused())
                {
                    OnUpdate(Time.deltaTime);
                }
                // Time.deltaTime is scaled, so the slow timer stops accumulating while paused or
                // force-paused and slow handlers do not fire then.
                updateSlowTimer += Time.deltaTime;
                if(updateSlowTimer > updateSlowThreshold_c)
                {
                    if(OnUpdateSlow != null)
                    {
                        // Slow handlers get the whole accumulated time, not one frame's delta;
                        // e.g. 61 frames of 1/60 second gives about 1.017.
                        OnUpdateSlow(updateSlowTimer);
                    }
                    updateSlowTimer = 0f;
                }
                if (OnUpdateNoPause != null)
                {
                    OnUpdateNoPause(Time.deltaTimeNoPause);
                }
            }
            catch (NullReferenceException)
            {
                // Sometimes a registered Updater method would be destroyed, but the UpdateHandler wouldn't get set to null due
                // to some obscure assumption about UpdateHandler getting cleared when the array is set, OR the program would
                // set a registered object to null without unregistering it. In any case, a check for NullReferenceExceptions
                // here could detect such an instance.
                throw;
            }
        }

        public void RegisterForUpdate(UpdateHandler onUpdate)
        {
            OnUpdate += onUpdate;
        }
        public void UnregisterForUpdate(UpdateHandler onUpdate)
        {
            OnUpdate -= onUpdate;
        }

        public void RegisterForUpdateSlow(UpdateHandler onUpdateSlow)
        {
            OnUpdateSlow += onUpdateSlow;
        }
        public void UnregisterForUpdateSlow(UpdateHandler onUpdateSlow)
        {
            OnUpdateSlow -= onUpdateSlow;
        }

        public void RegisterForUpdateNoPause(UpdateHandler onUpdateNoPause)
        {
            OnUpdateNoPause += onUpdateNoPause;
        }
        public void UnregisterForUpdateNoPause(UpdateHandler onUpdateNoPause)
        {
            OnUpdateNoPause -= onUpdateNoPause;
        }

        public void RegisterForUpdateNoPausePriority(UpdateHandler onUpdateNoPausePriority)
        {
            OnUpdateNoPausePriority += onUpdateNoPausePriority;
        }
        public void UnregisterForUpdateNoPausePriority(UpdateHandler onUpdateNoPausePriority)
        {
            OnUpdateNoPausePriority -= onUpdateNoPausePriority;
        }

        public void UnregisterAllNulls()
        {
            UnregisterNullsFrom(ref OnUpdate, "OnUpdate");
            UnregisterNullsFrom(ref OnUpdateNoPause, "OnUpdateNoPause");
            UnregisterNullsFrom(ref OnUpdateNoPausePriority, "OnUpdateNoPausePriority");
            UnregisterNullsFrom(ref OnUpdateSlow, "OnUpdateSlow");
        }

        private void UnregisterNullsFrom(ref UpdateHandler whichUpdate, string displayName)
        {
            Delegate[] registeredArray = whichUpdate.GetInvocationList();
            // Index 0 is the empty delegate the event was initialized with; stopping at 1 keeps
            // it, so pruning never leaves the event null.
            for(int i = registeredArray.Length - 1; i >= 1; --i) //exclude default;
            {
                bool shouldUnregister = (registeredArray[i] == null || registeredArray[i].Target == null);
                // Unity's overloaded == makes a destroyed Component compare equal to null while
                // the reference is still held, which is how handlers of destroyed objects are
                // caught.
                if(shouldUnregister == false && registeredArray[i].Target is Component && ((Component)registeredArray[i].Target) == null)
                {
                    shouldUnregister = true;
                }

                if (shouldUnregister)
                {
                    // Delegate.Remove returns a new combined delegate, written back through ref
                    // into the event's backing field.
                    whichUpdate = (UpdateHandler)Delegate.Remove(whichUpdate, registeredArray[i]);
                }
            }
        }
    }
}
