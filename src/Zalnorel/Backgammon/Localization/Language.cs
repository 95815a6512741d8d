/*
 * A localization asset that holds a default language name, a list of translations and a list of
 * keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon.Localization
{
	[CreateAssetMenu (fileName = "Language", menuName = "Localization/Language" )]
	public class Language : ScriptableObject
	{
		public string m_DefaultLanguage;
		public List<string> m_Translations;
		public List<string> m_Keys = new List<string>();
	}
}
