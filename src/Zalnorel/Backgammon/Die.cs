/*
 * Drives one animated die. Roll picks a forced or random value and plays a clip chosen from side,
 * height and variation. It shows the matching face half a second later and fires OnDieRolled when
 * the clip ends. An optional duplicate die is kept on the opposite side and height. DoubleDie
 * shows it for doubles, copying this die's value and playing the paired double animations on both.
 */
using System.Collections;
using UnityEngine;

namespace Zalnorel.Backgammon
{
    public class Die : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.Events.UnityEvent OnDieLaunched;
        [SerializeField]
        private UnityEngine.Events.UnityEvent OnDieRolled;
        /// <summary>
        /// Companion die for doubles; Roll hides it unless ignoreDuplicate is set.
        /// </summary>
        [SerializeField]
        private Die duplicate;
        public int Value { get; private set; }
        /// <summary>
        /// Face objects in value order: faces[0] shows 1 and faces[5] shows 6.
        /// </summary>
        [SerializeField]
        private GameObject[] faces;

        [HideInInspector]
        public Side side;
        [HideInInspector]
        public Height height;
        [HideInInspector]
        public string variation;


        public Die Duplicate
        {
            get { return duplicate; }
        }

        private Animation anim;

        private void Awake()
        {
            anim = GetComponent<Animation>();
        }

        public void SetSide(Side side)
        {
            this.side = side;
            // The duplicate takes the other side: with two Side values, (int + 1) % 2 maps Left to
            // Right and Right to Left.
            if (duplicate != null)
                duplicate.side = (Die.Side)(((int)side + 1) % 2);
        }
        public void SetHeight(Height height)
        {
            this.height = height;
            // The same flip for height: Up becomes Down and Down becomes Up.
            if (duplicate != null)
                duplicate.height = (Die.Height)(((int)height + 1) % 2);
        }

        /// <summary>
        /// Hides every face, then shows the one at Value - 1, so Value must lie in 1..faces.Length.
        /// </summary>
        void SetFace()
        {
            for (int i = 0; i < faces.Length; i++)
            {
                faces[i].SetActive(false);
            }
            faces[Value - 1].SetActive(true);
        }

        public void SetForcedValue(int forcedValue)
        {
            // Sets the value without animating or changing the shown face.
            Value = forcedValue;
        }

        public void Roll(int value = 0, bool ignoreDuplicate = false)
        {
            if (ignoreDuplicate == false && duplicate != null)
                duplicate.gameObject.SetActive(false);

            OnDieLaunched.Invoke();

            PlayRollAnimation();

            // A nonzero value is forced, after clamping. Zero draws Random.Range(1, 7), whose int
            // upper bound is exclusive, so it gives 1 to 6.
            if (value != 0)
                Value = Mathf.Clamp(value, 1, 7);
            else
                Value = UnityEngine.Random.Range(1, 7);

            // The face switches 0.5 s after launch, mid-animation. Invoke finds SetFace by its
            // name string, so renaming the method breaks this.
            Invoke("SetFace", 0.5f);
        }

        void PlayRollAnimation()
        {
            // Clip lookup falls back in two steps. For Left, Up and Rare it tries
            // Anim_dice_roll_Left_Up_Rare, then Anim_dice_roll_Left_Up_A, then
            // Anim_dice_roll_Left_Up_Common1, which is played without a check.
            string animationName = "Anim_dice_roll_" + side + "_" + height + "_" + variation;

            if (anim.GetClip(animationName) == null)
            {
                animationName = "Anim_dice_roll_" + side + "_" + height + "_" + "A";

                if (anim.GetClip(animationName) == null)
                {
                    animationName = "Anim_dice_roll_" + side + "_" + height + "_" + "Common1";
                }
            }

            anim.Play(animationName);

            StartCoroutine(OnRollAnimationEnd(animationName));
        }

        public void DoubleDie()
        {
            duplicate.gameObject.SetActive(true);
            // The duplicate copies value, side and height. This die becomes Static and the
            // duplicate Movable, so their double clips pair up.
            duplicate.Value = Value;
            duplicate.side = side;
            duplicate.height = height;
            variation = Variation.Static.ToString();
            duplicate.variation = Variation.Movable.ToString();

            PlayDoubleAnim();
            duplicate.PlayDoubleAnim();

            duplicate.OnDieLaunched.Invoke();
        }

        public void PlayDoubleAnim()
        {
            string animationName = "Anim_Double_Dice_" + side + "_" + height + "_" + variation;

            anim.Play(animationName);

            // Unlike Roll, the face is shown at once, with no delay.
            SetFace();

            StartCoroutine(OnRollAnimationEnd(animationName));
        }

        private IEnumerator OnRollAnimationEnd(string clipName)
        {
            // Waits one frame, then the clip's length, before firing OnDieRolled.
            yield return null;
            yield return new WaitForSeconds(anim.GetClip(clipName).length);
            OnDieRolled.Invoke();
        }

        /// <summary>
        /// Height and Side must keep exactly two members, in this order, for the (int + 1) % 2 flip
        /// in SetSide and SetHeight.
        /// </summary>
        public enum Height
        {
            Up,
            Down
        }

        public enum Side
        {
            Left,
            Right
        }

        /// <summary>
        /// The names become part of clip names through ToString; Movable and Static name the two
        /// halves of the double animation.
        /// </summary>
        public enum Variation
        {
            Common,
            Uncommon,
            Rare,
            Movable,
            Static
        }
    }
}
