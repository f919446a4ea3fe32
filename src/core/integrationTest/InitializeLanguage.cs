/*
 * On Awake, loads language text from a Resources path and then switches to the language at index
 * 0.
 */
using UnityEngine;

namespace core.integrationTest
{
	public class InitializeLanguage: MonoBehaviour
	{
		[SerializeField]
		[Tooltip ("Resources path.")]
		private string languageCsvPath;
		
		public void Awake ()
		{
			TextByLanguage.Initialize (languageCsvPath);
			TextByLanguage.ChangeLanguage (0);
		}
	}
}
