/*
 * Wraps initialValue in a Box that the displayer shows. After timeUntilIncrement seconds it adds
 * amountToIncrement once. Awake hands the same Box to the displayer, so the later change goes
 * through that shared object.
 */
using core;
using time;
using random = core.random;
using UnityEngine;
using ui;

namespace core.integrationTest
{
	public class BoxedValueIncrementer : MonoBehaviour
	{
		[SerializeField]
		private float timeUntilIncrement;
		
		[SerializeField]
		private float amountToIncrement;
		
		[SerializeField]
		private double initialValue;
		
		[SerializeField]
		private BoxedValueDisplayer_Double valueDisplayer;
		
		private Box <double> value;

		public void Awake ()
		{
			value = new Box <double> (initialValue);
			
			valueDisplayer.SetDisplayedObject (value);
		}

		public void Update ()
		{
			timeUntilIncrement -= time.Time.deltaTime;
			
			if (timeUntilIncrement < 0)
			{
				value.Value += amountToIncrement;
				
				// Disabling the component stops further Update calls, so the increment happens
				// only once.
				enabled = false;
			}
		}
	}
}
