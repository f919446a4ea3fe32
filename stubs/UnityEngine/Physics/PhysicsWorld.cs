// Stand-in for the physics step of Unity's engine (not a Unity name): moves rigidbodies, holds joints and raises the trigger and collision messages as collider bounds begin, go on and stop overlapping.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        private sealed class Contact
        {
            public Collider a;
            public Collider b;
            public bool isTrigger;
        }

        /// <summary>Pairs overlapping after the last step, keyed by the two instance ids (smaller first).</summary>
        private static Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();

        /// <summary>Drops the overlap bookkeeping and puts gravity back (Host.Reset calls this).</summary>
        internal static void Reset()
        {
            s_Contacts = new Dictionary<(int, int), Contact>();
            Physics.gravity = Physics.DefaultGravity;
            Physics.queriesHitTriggers = true;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body != null && !body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    body.Integrate(dt);
                }
            }
            foreach (Joint joint in Object.FindObjectsOfType<Joint>())
            {
                if (joint != null && joint.gameObject.activeInHierarchy)
                {
                    joint.Hold();
                }
            }
            RaiseMessages();
        }

        /// <summary>Enabled colliders on active objects (not prefabs, not destroyed).</summary>
        internal static List<Collider> ActiveColliders()
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (IsLive(collider))
                {
                    result.Add(collider);
                }
            }
            return result;
        }

        private static bool IsLive(Collider collider)
        {
            return collider != null && collider.enabled && collider.gameObject.activeInHierarchy;
        }

        private static void RaiseMessages()
        {
            List<Collider> colliders = ActiveColliders();
            Bounds[] boxes = new Bounds[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                boxes[i] = colliders[i].bounds;
            }

            Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // Contacts come from overlapping axis-aligned bounds rather than from shapes
                    // that touch.
                    if (!boxes[i].Intersects(boxes[j]))
                    {
                        continue;
                    }
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    Rigidbody bodyA = a.attachedRigidbody;
                    Rigidbody bodyB = b.attachedRigidbody;
                    if (bodyA != null && ReferenceEquals(bodyA, bodyB))
                    {
                        continue;
                    }
                    // A trigger pair counts here even when neither collider has a rigidbody, and a
                    // collision pair counts even when its only body is kinematic. Unity needs a
                    // rigidbody on one side for trigger messages, and a non-kinematic one for
                    // collision messages.
                    bool isTrigger = a.isTrigger || b.isTrigger;
                    if (!isTrigger && bodyA == null && bodyB == null)
                    {
                        continue;
                    }
                    if (a.GetInstanceID() > b.GetInstanceID())
                    {
                        Collider swap = a;
                        a = b;
                        b = swap;
                    }
                    now[(a.GetInstanceID(), b.GetInstanceID())] = new Contact { a = a, b = b, isTrigger = isTrigger };
                }
            }

            Dictionary<(int, int), Contact> before = s_Contacts;
            s_Contacts = now;

            foreach (KeyValuePair<(int, int), Contact> pair in before)
            {
                if (now.ContainsKey(pair.Key))
                {
                    continue;
                }
                // A pair whose collider was destroyed, disabled or deactivated is dropped without
                // a message, as Unity does; one that moved apart gets its Exit.
                Contact gone = pair.Value;
                if (IsLive(gone.a) && IsLive(gone.b))
                {
                    Send(gone, gone.isTrigger ? "OnTriggerExit" : "OnCollisionExit");
                }
            }
            foreach (KeyValuePair<(int, int), Contact> pair in now)
            {
                Contact earlier;
                bool wasTouching = before.TryGetValue(pair.Key, out earlier) && earlier.isTrigger == pair.Value.isTrigger;
                string stage = wasTouching ? "Stay" : "Enter";
                Send(pair.Value, (pair.Value.isTrigger ? "OnTrigger" : "OnCollision") + stage);
            }
        }

        /// <summary>Each side hears about the other, on its own object and on its rigidbody's object if that is another one.</summary>
        private static void Send(Contact contact, string message)
        {
            bool isTrigger = contact.isTrigger;
            SendTo(contact.a, contact.b, message, isTrigger);
            SendTo(contact.b, contact.a, message, isTrigger);
        }

        private static void SendTo(Collider receiver, Collider other, string message, bool isTrigger)
        {
            if (receiver == null || other == null)
            {
                return;
            }
            object argument = isTrigger ? (object)other : new Collision(other);
            GameObject target = receiver.gameObject;
            Rigidbody body = receiver.attachedRigidbody;
            target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != target && body.gameObject != null)
            {
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
