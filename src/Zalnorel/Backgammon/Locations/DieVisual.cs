/*
 * Draws one die in the selected location's style. It switches between the normal and the mastered
 * look, and greys the die out when it is used. UseDieCommand.OnDieUsed drives the used state while
 * the component is enabled, and SetAsUsed and SetAsUnused drive it directly. The mastered look
 * needs the location to be mastered and CheckIfPlayerTurn to be true. That look sets the mastered
 * texture, the mastered dot and trail colour, and a spawned VFX object, which turns off the dust
 * effect's playOnAwake. ApplyArt reapplies the whole look, and it needs location to have been set
 * in Start.
 */
using Zalnorel.Backgammon.Commands;
using UnityEngine;

namespace Zalnorel.Backgammon.Locations
{
    [RequireComponent(typeof(Die))]
    public class DieVisual : MonoBehaviour
    {
        [Header("Configuration")]
        [SerializeField] private Material usedDieMaterial;

        [Header("Components")]
        [SerializeField] private MeshRenderer body;
        [SerializeField] private MeshRenderer[] dots;
        [SerializeField] private ParticleSystem[] wildEffects;

        Location location;
        Die die;
        Material standardMaterial;

        [SerializeField] private GameObject dieVFXParent;
        [SerializeField] private ParticleSystem dustFX;
        [SerializeField] private Turn turnManager;
        private GameObject currentVFXSpawned;

        void Awake()
        {
            die = GetComponent<Die>();
            // This stores the renderer's instanced material so it can be put back after a die
            // stops being used.
            standardMaterial = body.material;
        }

        void OnEnable()
        {
            UseDieCommand.OnDieUsed += OnDieUsed;

            // On the first enable location is still null because Start has not run. From then on,
            // each re-enable resets the die to the unused look.
            if (location != null)
            {
                OnDieUsed(die, false);
            }
        }

        void Start()
        {
            location = LocationGoalManager.Instance.GetSelectedLocation();
            // The VFX is spawned here and then hidden, so later ApplyVFX calls only reactivate it.
            ApplyVFX();

            if (currentVFXSpawned != null)
            {
                currentVFXSpawned.SetActive(false);
            }
        }

        void OnDisable()
        {
            UseDieCommand.OnDieUsed -= OnDieUsed;
        }

        public void SetAsUnused()
        {
            OnDieUsed(die, false);
        }

        public void SetAsUsed()
        {
            OnDieUsed(die, true);
        }

        public void ApplyArt()
        {

            // When there is no current player the counter goes up before CheckIfPlayerTurn runs.
            // So a count of 1 becomes 2, and a mastered location then shows its mastered look.
            if (turnManager.CurrentPlayer() == null)
            {
                //Weird white invisible input blockage fix.
                turnManager.rolledInitiatives++;
            }

            if (location.Mastered && CheckIfPlayerTurn())
            {
                body.material.mainTexture = location.diceMasteredTexture;
                UpdateDotsColors(location.diceMasteredDotColor);
                ApplyVFX();
            }
            else
            {
                body.material.mainTexture = location.diceTexture;
                UpdateDotsColors(location.diceDotColor);
                RemoveVFX();
            }
        }

        /// <summary>
        /// Sets the visual to show as used or not
        /// </summary>
        /// <param name="die">Die to modify</param>
        /// <param name="used">True for set as used</param>
        private void OnDieUsed(Die die, bool used)
        {
            // Every DieVisual receives the event, so each one ignores dice other than its own.
            if (die != this.die)
            {
                return;
            }

            if (used)
            {
                //update die shader if needed only
                UpdateOnlyMaterial(usedDieMaterial);
                // A used die always gets the used dot colour, whether or not the location is
                // mastered.
                UpdateDotsColors(location.diceDotColorUsed);
            }
            else
            {
                UpdateOnlyMaterial(standardMaterial);
                if (location.Mastered && CheckIfPlayerTurn())
                {
                    UpdateDotsColors(location.diceMasteredDotColor);
                }
                else
                {
                    UpdateDotsColors(location.diceDotColor);
                }
            }
        }

        private void UpdateDotsColors(Color color)
        {
            for (int i = 0, iend = dots.Length; i < iend; i++)
            {
                dots[i].material.color = color;
            }
            UpdateWildEffect(color);
        }

        /// <summary>
        /// Will update the dice material
        /// </summary>
        /// <param name="material">Material to replace dice.</param>
        private void UpdateMaterial(Material material)
        {
            body.material = material;

            if (location.Mastered && CheckIfPlayerTurn())
            {
                if (location.diceMasteredTexture != null)
                {
                    body.material.mainTexture = location.diceMasteredTexture;
                }
            }
            else if (location.diceTexture != null)
            {
                body.material.mainTexture = location.diceTexture;
            }
        }

        private void UpdateOnlyMaterial(Material material)
        {
            // The current texture carries over the material swap, so the mastered or plain texture
            // stays in place.
            Texture diceTexture = body.material.mainTexture;
            body.material = material;
            body.material.mainTexture = diceTexture;
        }

        private void UpdateWildEffect(Color color)
        {
            for (int i = 0; i < wildEffects.Length; i++)
            {
                var trails = wildEffects[i].trails;
                // Only the RGB values are used; alpha is forced to 1.
                trails.colorOverTrail = new ParticleSystem.MinMaxGradient(new Color(color.r, color.g, color.b, 1));
            }
        }

        private void ApplyVFX()
        {
            if (location.diceMasteredVFX == null)
            {
                return;
            }

            if (currentVFXSpawned == null)
            {
                var spawned = Instantiate(location.diceMasteredVFX, dieVFXParent.transform);
                // Unity appends "(Clone)" to names of instantiated objects; this strips it off.
                spawned.name = spawned.name.Replace("(Clone)", string.Empty);
                currentVFXSpawned = spawned;
            }

            else
            {
                currentVFXSpawned.SetActive(true);
            }

            if (dustFX != null)
            {
                var main = dustFX.main;
                // The dust effect is kept from auto-playing while the mastered VFX is shown, and
                // RemoveVFX turns it back on.
                main.playOnAwake = false;
            }
        }

        private void RemoveVFX()
        {
            if (currentVFXSpawned == null)
            {
                return;
            }

            currentVFXSpawned.SetActive(false);
            if (dustFX != null)
            {
                var main = dustFX.main;
                main.playOnAwake = true;
            }
        }

        private bool CheckIfPlayerTurn()
        {
            // With no current player, only an initiative count of exactly 2 counts as the player's
            // turn.
            if (turnManager.CurrentPlayer() == null)
            {
                if (turnManager.rolledInitiatives == 1)
                {
                    return false;
                }
                if (turnManager.rolledInitiatives == 2)
                {
                    return true;
                }
                else return false;
            }

            // Otherwise it counts as the player's turn only when the current player is WHITE.
            if (turnManager.CurrentPlayer().Color == Player.PlayerColor.WHITE)
            {
                return true;
            }
            return false;
        }
    }
}
