// Stand-in for the screen-switching library (ScreenManager, BaseScreen, AnimatorScreen in namespace
// Zalnorel.Backgammon.UI). Screens are the BaseScreen objects under the manager, known by their
// GameObject's name. Showing one activates it, calls OnShow and plays its in-animation; hiding plays
// the out-animation and deactivates it at the end. Shown screens stack: Current is the last shown,
// and Hide() closes it and returns to the one below.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    public class ScreenManager : MonoBehaviour
    {
        /// <summary>The screen shown at start; every other screen under the manager starts hidden.</summary>
        public BaseScreen defaultScreen;

        readonly Dictionary<string, BaseScreen> screens = new Dictionary<string, BaseScreen>();
        readonly List<BaseScreen> stack = new List<BaseScreen>();
        bool initialized;

        /// <summary>The screen on top (the last shown and not yet hidden), or null.</summary>
        public BaseScreen Current
        {
            get
            {
                stack.RemoveAll(s => s == null);
                return stack.Count > 0 ? stack[stack.Count - 1] : null;
            }
        }

        /// <summary>The screens shown now, bottom first.</summary>
        public IList<BaseScreen> Shown
        {
            get
            {
                stack.RemoveAll(s => s == null);
                return stack.AsReadOnly();
            }
        }

        void Start()
        {
            Initialize();
            if (defaultScreen != null && Current == null)
                Show(defaultScreen);
        }

        void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            Scan();
            foreach (var screen in screens.Values)
            {
                if (screen != defaultScreen && !stack.Contains(screen))
                    screen.gameObject.SetActive(false);
            }
        }

        void Scan()
        {
            foreach (var screen in GetComponentsInChildren<BaseScreen>(true))
            {
                if (screen.gameObject == gameObject)
                    continue;
                if (!screens.ContainsKey(screen.name) || screens[screen.name] == null)
                    screens[screen.name] = screen;
            }
        }

        /// <summary>The screen with this name, or null.</summary>
        public BaseScreen GetScreen(string name)
        {
            Initialize();
            BaseScreen screen;
            if (!screens.TryGetValue(name, out screen) || screen == null)
            {
                Scan();
                screens.TryGetValue(name, out screen);
            }
            return screen;
        }

        public void Show(string name) => ShowScreen(name, false);

        public void Show(BaseScreen screen) => ShowScreen(screen, false);

        /// <summary>Shows the named screen; with <paramref name="force"/> it is shown again even when it is already current.</summary>
        public void ShowScreen(string name, bool force)
        {
            var screen = GetScreen(name);
            if (screen == null)
            {
                Debug.LogWarning("ScreenManager: no screen named " + name);
                return;
            }
            ShowScreen(screen, force);
        }

        public void ShowScreen(BaseScreen screen, bool force)
        {
            Initialize();
            if (screen == null)
                return;
            if (screen == Current && screen.gameObject.activeSelf && !force)
                return;
            screens[screen.name] = screen;
            stack.Remove(screen);
            stack.Add(screen);
            screen.gameObject.SetActive(true);
            screen.Transition = true;
            screen.OnShow();
            screen.OnAnimationIn();
        }

        /// <summary>Hides the current screen.</summary>
        public void Hide()
        {
            var current = Current;
            if (current != null)
                Hide(current);
        }

        public void Hide(string name)
        {
            var screen = GetScreen(name);
            if (screen != null)
                Hide(screen);
        }

        public void Hide(BaseScreen screen)
        {
            if (screen == null)
                return;
            if (!stack.Remove(screen) && !screen.gameObject.activeSelf)
                return;
            screen.Transition = true;
            screen.OnHide();
            screen.OnAnimationOut();
        }
    }

    /// <summary>A screen without animation: it is shown and hidden at once.</summary>
    public class BaseScreen : MonoBehaviour
    {
        /// <summary>True while the screen's in or out animation runs.</summary>
        public bool Transition { get; set; }

        /// <summary>Called each time the screen is shown, once it is active.</summary>
        public virtual void OnShow() { }

        /// <summary>Called each time the screen starts hiding.</summary>
        public virtual void OnHide() { }

        public virtual void OnAnimationIn() => OnAnimationInEnd();

        public virtual void OnAnimationOut() => OnAnimationOutEnd();

        /// <summary>The in-animation has ended.</summary>
        public virtual void OnAnimationInEnd() => Transition = false;

        /// <summary>The out-animation has ended: the screen is deactivated.</summary>
        public virtual void OnAnimationOutEnd()
        {
            Transition = false;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A screen that plays animator states on show and hide (animationIn/animationOut), ending them
    /// after the state's clip length, or <see cref="animationTime"/> seconds without one (earlier when
    /// an animation event calls the End methods).
    /// </summary>
    public class AnimatorScreen : BaseScreen
    {
        public Animator animator;
        public string animationIn = "In";
        public string animationOut = "Out";
        public float animationTime = 0.25f;

        IEnumerator running;

        public override void OnAnimationIn() => Run(animationIn, true);

        public override void OnAnimationOut() => Run(animationOut, false);

        void Run(string state, bool showing)
        {
            if (running != null)
                StopCoroutine(running);
            running = null;
            if (animator == null)
                animator = GetComponent<Animator>();
            float wait = animationTime;
            if (animator != null && animator.runtimeAnimatorController != null && !string.IsNullOrEmpty(state))
            {
                animator.Play(state);
                var info = animator.GetCurrentAnimatorStateInfo(0);
                if (info.IsName(state) && info.length > 0f)
                    wait = info.length;
            }
            if (!isActiveAndEnabled)
            {
                End(showing);
                return;
            }
            running = EndAfter(showing, wait);
            StartCoroutine(running);
        }

        IEnumerator EndAfter(bool showing, float wait)
        {
            yield return new WaitForSeconds(wait);
            running = null;
            End(showing);
        }

        void End(bool showing)
        {
            if (showing)
                OnAnimationInEnd();
            else
                OnAnimationOutEnd();
        }

        public override void OnAnimationInEnd()
        {
            StopRunning();
            base.OnAnimationInEnd();
        }

        public override void OnAnimationOutEnd()
        {
            StopRunning();
            base.OnAnimationOutEnd();
        }

        void StopRunning()
        {
            if (running != null)
                StopCoroutine(running);
            running = null;
        }
    }
}
