/*
 * Plays a given clip on the required Animation component after stopping whatever ran before, or
 * queues a clip by name to follow the current one.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationButton : MonoBehaviour
{
    public void PlayAnimation(AnimationClip clip)
    {
        Animation an = this.GetComponent<Animation>();
        an.Stop();
        an.clip = clip;
        an.Play();
    }

    public void PlayAnimationQueue(AnimationClip clipToEnqueue)
    {
        Animation an = this.GetComponent<Animation>();
        an.PlayQueued(clipToEnqueue.name);
    }

}
