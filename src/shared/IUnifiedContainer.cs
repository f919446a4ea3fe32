using System;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Lets a field of an interface type be set in the scene: it holds the object (a component)
    /// and gives it back as TResult. A subclass per interface makes the field serializable.
    /// </summary>
    [Serializable]
    public class IUnifiedContainer<TResult> where TResult : class
    {
        [SerializeField]
        private UnityEngine.Object resultObject;

        /// <summary>
        /// Null when nothing is set, when the object was destroyed, or when it is not a TResult.
        /// </summary>
        public TResult Result
        {
            get { return resultObject == null ? null : resultObject as TResult; }
            set { resultObject = value as UnityEngine.Object; }
        }
    }
}
