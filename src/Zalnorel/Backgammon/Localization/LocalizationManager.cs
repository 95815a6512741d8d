/*
 * Keeps a runtime list of Language assets that can be added to, or removed by name without regard
 * to case.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon.Localization
{
	public class LocalizationManager : MonoBehaviour
	{
		List<Language> m_languages = new List<Language>();

		public void AddLanguage(Language newLanguage)
		{
			m_languages.Add(newLanguage);
		}

		public void RemoveLanguage(string languageToRemove)
		{
			for (int i = 0; i < m_languages.Count; i++)
			{
				if (languageToRemove.ToLower() == m_languages[i].m_DefaultLanguage.ToLower())
				{
					m_languages.Remove(m_languages[i]);
					// Stepping back one re-checks the element that shifted into slot i, so every
					// match is removed.
					i--;
				}
			}
		}

	}
}
