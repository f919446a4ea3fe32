using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityTest;

namespace UnityTest
{
	/// <summary>
	/// This means that the <see cref="AssertionComponent"/> doesn't fail on a bad comparison, which means that other comparisons
	/// that are exposing statuses can be actually examined (otherwise the first failure stops the test).
	/// Familiarity with <see cref="AssertionComponent"/> and how to create a test using the UnityTest framework is assumed.
	/// </summary>
	public class HasComponentComparerExposer : HasComponentComparer
	{
		/// <summary>
		/// Stores the result of the Comparer, though this will always return a Pass so that another AssertionComponent can actually report Pass/Fail.
		/// </summary>
		[SerializeField]
		[Tooltip("Stores the result of the Comparer, though this will always return a Pass so that another AssertionComponent can actually report Pass/Fail.")]
		public bool didComponentPass;
		/// <summary>
		/// The failure message from the Comparer, if there was one.
		/// </summary>
		[SerializeField]
		[Tooltip("The failure message from the Comparer, if there was one.")]
		public string failureMessageFromParent;

		/// <summary>
		/// Ensures that the ShouldExposeParentFields field is true, meaning that the Exposer component doesn't fail, which means detect object
		/// statuses can be checked with other AssertionComponents.
		/// </summary>
		public override bool ShouldExposeParentFields { get { return true; } }

		/// <summary>
		/// This doesn't call the base class's .Compare, but it still returns true because the exposer component doesn't actually fail - instead
		/// it just logs the results for another AssertionComponent to check.
		/// </summary>
		protected override bool Compare(GameObject a, GameObject b)
		{
			didComponentPass = base.Compare(a, b);
			// Newlines are escaped so that the message fits on a single line in the GameObject
			// name.
			failureMessageFromParent = didComponentPass ? "Pass" : GetFailureMessage().Replace("\n", "\\n");
			// The result is also written to the GameObject's name so it can be seen in the
			// hierarchy.
			go.name = failureMessageFromParent;
			// True is always returned, so this assertion never stops the test. Another assertion
			// reads didComponentPass instead.
			return true;
		}
	}
}
