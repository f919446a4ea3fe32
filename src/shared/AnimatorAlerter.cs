using System.Collections.Generic;
using core;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Sits beside an Animator; its clips' animation events call AlertObservers with a message
    /// (e.g. "Animation ended"), which goes to every observer.
    /// </summary>
    public class AnimatorAlerter : MonoBehaviour, IObservable
    {
        private List<IObserver> observers = new List<IObserver>();

        /// <summary>
        /// An observer added twice is alerted once.
        /// </summary>
        public void AddObserver(IObserver observer)
        {
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }
        }

        public void RemoveObserver(IObserver observer)
        {
            observers.Remove(observer);
        }

        /// <summary>
        /// The animation event's target. Observers may remove themselves while being alerted.
        /// </summary>
        public void AlertObservers(string message)
        {
            foreach (IObserver observer in observers.ToArray())
            {
                observer.Alert(this, message);
            }
        }
    }
}
