/*
 * Shows and hides a screen by playing legacy Animation clips named by animationIn and
 * animationOut. Each transition runs as a coroutine that waits for the clip's length and then
 * reports the end of the transition to the base screen. Starting one direction stops the other's
 * coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    public class AnimationScreen : BaseScreen
    {
        public Animation anim;
        public string animationIn = "In";
        public string animationOut = "Out";

        /// <summary>
        /// Handles to the running transitions. Stopping the opposite one keeps an interrupted show
        /// or hide from firing its end callback later.
        /// </summary>
        IEnumerator coroutineIn,coroutineOut;

        public override void OnAnimationIn()
        {
            if(coroutineOut!=null)
                StopCoroutine(coroutineOut);
            coroutineIn=CoroutineIn();
            StartCoroutine(coroutineIn);
        }

        public override void OnAnimationOut()
        {

            // With no out clip name, the base class's hide handling runs and no coroutine starts.
            if(string.IsNullOrEmpty(animationOut))
            {
                base.OnAnimationOut();
                return;
            }

            if(coroutineIn!=null)
                StopCoroutine(coroutineIn);
            coroutineOut=CoroutineOut();
            StartCoroutine(coroutineOut);
        }

        IEnumerator CoroutineIn()
        {
            anim.clip = anim.GetClip(animationIn);
            anim.Play(animationIn);
            // Waits one frame after Play. Then it waits the clip length in scaled time, so a time
            // scale of zero holds the end callback.
            yield return null;
            yield return new WaitForSeconds(anim.clip.length);
            OnAnimationInEnd();
        }

        IEnumerator CoroutineOut()
        {
            anim.clip = anim.GetClip(animationOut);
            anim.Play(animationOut);
            yield return null;
            yield return new WaitForSeconds(anim.clip.length);
            OnAnimationOutEnd();
        }
    }
}
