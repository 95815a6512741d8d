using UnityEngine;
using Zalnorel.Backgammon.Persistence;

/// <summary>
/// This should be called to limpar toda business referente ao preload de dados pré game de um Home jogável válido
/// </summary>
public class GameLoaderReset : MonoBehaviour
{
    /// <summary>
    /// Entering this scene discards any saved match so it cannot be resumed.
    /// </summary>
    void Start()
	{
		if (GameLoader.HasGameDataSaved())
			GameLoader.DestroyData();
	}
}
