/*
 * Sets the store's name label to the string passed to SetName.
 */
namespace Zalnorel.Backgammon.UI
{
    using UnityEngine;
    using TMPro;

    public class PowerUpStoreConfig : MonoBehaviour
    {
        #region Member Variable

        [SerializeField] private TMP_Text StoreName;

        #endregion

        #region Class Function

        public void SetName(string name)
        {
            StoreName.text = name;
        }

        #endregion
    }
}
