/*
 * Sets the named bool parameter to true on the object's Animator. It never sets the parameter back
 * to false.
 */
using UnityEngine;

namespace shared.doOnGameObject
{
    public class ChangeAnimatorStateOnGameObject : IDoOnGameObject
    {
        private string valueToSet;

        public ChangeAnimatorStateOnGameObject(string valueToSet)
        {
            this.valueToSet = valueToSet;
        }

        public void DoOnGameObject(GameObject go)
        {
            go.GetComponent<Animator>().SetBool(valueToSet, true);
        }
    }
}
