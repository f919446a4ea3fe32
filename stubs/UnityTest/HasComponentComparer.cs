// Stand-in for Unity Test Tools' UnityTest.HasComponentComparer: checks that an object has components of the listed types.
using System.Collections.Generic;
using UnityEngine;

namespace UnityTest
{
    public class HasComponentComparer : MonoBehaviour
    {
        [SerializeField, Tooltip("The object checked; this component's own object when unset.")]
        protected GameObject go;

        [SerializeField, Tooltip("Names of the component types the object must have (class name or full name).")]
        protected List<string> requiredComponents = new List<string>();

        private List<string> missing = new List<string>();

        /// <summary>
        /// Whether a subclass reports results through its own fields instead of failing.
        /// </summary>
        public virtual bool ShouldExposeParentFields
        {
            get { return false; }
        }

        /// <summary>
        /// True when a has a component of every required type.
        /// </summary>
        protected virtual bool Compare(GameObject a, GameObject b)
        {
            missing.Clear();
            Component[] components = a.GetComponents<Component>();
            foreach (string required in requiredComponents)
            {
                bool isFound = false;
                foreach (Component component in components)
                {
                    if (component != null && (component.GetType().Name == required || component.GetType().FullName == required))
                    {
                        isFound = true;
                        break;
                    }
                }
                if (!isFound)
                {
                    missing.Add(required);
                }
            }
            return missing.Count == 0;
        }

        /// <summary>
        /// What the last comparison missed, one line per missing type.
        /// </summary>
        protected string GetFailureMessage()
        {
            return go.name + " lacks:\n" + string.Join("\n", missing.ToArray());
        }
    }
}
