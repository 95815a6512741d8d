/*
 * Builds the row of key markers for the last played location, shows the chest that fits the key
 * count, and plays the key unlock animations. OnEnable rebuilds the row from the "LastLocation"
 * player preference. The count comes from that location's goal count. BoxLocationSlider divides
 * its range by Count. It calls SetChestImage and PlayUnlockKeyAnimation as the slider passes each
 * key, and continues once the callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.UI
{
    public class BoxLocationKeys : MonoBehaviour
    {

        [Header("Configuration")]
        [SerializeField] private LocationKey keyPrefab;
        /// <summary>
        /// This offset is added to each spawned key's spaced position.
        /// </summary>
        [SerializeField] private Vector3 shift = new Vector3(-15,0,0);

        [Header("Components")]
        [SerializeField] private RectTransform keysParent;
        /// <summary>
        /// This scene key is reused as the final slot on every rebuild, and it is never destroyed.
        /// </summary>
        [SerializeField] private LocationKey lastKey;
        [SerializeField] private Animator animator;
        [SerializeField] GameObject chest1Key;
        [SerializeField] GameObject chest2Key;
        [SerializeField] GameObject chest3Key;

        private List<LocationKey> keys = new List<LocationKey>();

        public int Count { get { return keys.Count; } }

        void OnEnable()
        {
            // Assemble runs each time the object is enabled, so the row always matches the stored
            // last location.
            var location = PlayerPrefs.GetString("LastLocation");
            Assemble(location);
        }

        public void PlayUnlockKeyAnimation(int keyIndex, System.Action callBack)
        {
            StartCoroutine(KeyAnimation(keyIndex, callBack));
        }

        IEnumerator KeyAnimation(int keyIndex, System.Action callBack)
        {
            // The animator state is picked by key count and key index. For example, Count 2 and
            // keyIndex 0 play "Anim_GameOver_Unlock_B1". With any other Count, no state is played.
            switch (Count)
            {
                case 1:
                 animator.Play("Anim_GameOver_Unlock_A" + (keyIndex + 1));
                    break;
                case 2:
                    animator.Play("Anim_GameOver_Unlock_B" + (keyIndex + 1));
                    break;
                case 3:
                    animator.Play("Anim_GameOver_Unlock_C" + (keyIndex + 1));
                    break;
                default:
                    break;
            }
           

            // Waiting one frame lets the animator report the clip just started before its length
            // is read from layer 0.
            yield return null;
            yield return new WaitForSeconds(animator.GetCurrentAnimatorClipInfo(0)[0].clip.length);
            // The callback runs once the clip's length has passed.
            callBack.Invoke();
        }

        /// <summary>
        /// Spawns goalsCount minus 1 keys, evenly spaced, and adds the scene's lastKey as the final
        /// slot. For example, a width of 300 with 3 goals puts keys at x 85 and 185 (spacing 100
        /// plus the shift of -15), and Count becomes 3. The keys of an earlier call are dropped first.
        /// </summary>
        private void Assemble(string locationId)
        {
            // Keys from an earlier build are destroyed, except lastKey, which belongs to the
            // scene.
            foreach (LocationKey key in keys)
            {
                if (key != lastKey)
                    Destroy(key.gameObject);
            }
            keys.Clear();

            // With one goal or fewer the loop below does not run, so only lastKey is added and
            // Count is 1.
            int goalsCount = User.Instance.LocationGoals.NumberOfGoalsFor(locationId);

            float width = keysParent.rect.width / goalsCount;

            for (int i = 1; i < goalsCount; i++)
            {
                LocationKey spawned = Instantiate(keyPrefab, keysParent);
                spawned.transform.localPosition = (width * i) * Vector3.right;
                spawned.transform.localPosition += shift;
                keys.Add(spawned);
            }

            keys.Add(lastKey);
        }

        public void SetChestImage()
        {
            // Only the chest for Count 1, 2 or 3 is activated, and any other count changes
            // nothing.
            switch (Count)
            {
                case 1:
                    chest1Key.SetActive(true);
                    break;
                case 2:
                    chest2Key.SetActive(true);
                    break;
                case 3:
                    chest3Key.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }
}
