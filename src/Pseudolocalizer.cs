/*
 * Turns a string into randomized look-alike text for spotting untranslated or overflowing UI.
 * Letters get combining accent marks or ligature swaps, and the result is wrapped in inverted
 * punctuation and double brackets. The output differs from call to call.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Pseudolocalizer
{
    static readonly char[] diacritics = { '\u0300', '́', '̂', '̃', '̈', '̧' };

    static readonly Dictionary<char, char[]> ligatures = new Dictionary<char, char[]> {
        {'O', new char[]{'Œ'}},
        {'o', new char[]{'œ'}},
        {'A', new char[]{'Æ'}},
        {'a', new char[]{'æ'}},
        {'S', new char[]{'ẞ'}},
        {'s', new char[]{'ß'}},
        {'E', new char[]{'Œ', 'Æ'}},
        {'e', new char[]{'œ', 'æ'}},
    };
    
    static readonly char[] punctuation = { '¡', '¿' };

    public static string PseudolocalizeString(string original)
	{
		string result = original;

		// Insert diacritics
		List<char> characters = new List<char>(result.ToCharArray());

		for (int i = 0; i < characters.Count; i++)
		{
            if (char.IsLetter(characters[i]))
            {
                // Random.Range with int bounds excludes the maximum, so (0,2) gives 0 or 1.
                // Letters with a ligature entry are swapped half the time, and otherwise an accent
                // mark is inserted after the letter. The inserted mark is not a letter, so the
                // next pass skips it.
                if (ligatures.ContainsKey(characters[i]) && Random.Range(0,2) > 0)
                {
                    characters[i] = ligatures[characters[i]][Random.Range(0, ligatures[characters[i]].Length)];
                }
                else
                {
                    characters.Insert(i + 1, diacritics[Random.Range(0, diacritics.Length)]);
                }                
            }
		}

        // Normalize composes letter-plus-mark pairs into single characters wherever Unicode has
        // them.
        result = new string(characters.ToArray()).Normalize();

		// Wrap with extra punctuation
		for (int i = 0;i < punctuation.Length;i++)
        {
            // For a letter x, ignoring its added accent, the two passes give ¡x¡ and then ¿¡x¡¿,
            // and the brackets below make [[¿¡x¡¿]].
            result = string.Format("{0}{1}{0}", punctuation[i], result);
        }

        result = string.Format("[[{0}]]", result);

        return result;
	}
}
