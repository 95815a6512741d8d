// Stand-in for Unity's UnityEngine.EventSystems (com.unity.ugui): the UI behaviour base, the event
// system and the pointer event data that src/ uses.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: a MonoBehaviour whose life-cycle methods are protected virtual.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        /// <summary>True while the component is enabled on an active object.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;

        /// <summary>True once the component has been destroyed (Unity's null comparison).</summary>
        public bool IsDestroyed() => this == null;
    }

    /// <summary>
    /// The scene's event system. There is no graphic raycaster here: the UI is driven through
    /// Button.Press and the like, so no pointer is ever over a UI object.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>The most recently enabled event system, or null when none is enabled.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[systems.Count - 1] : null;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Remove(this);
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    /// <summary>The drag data ScrollRect's drag methods take; nothing creates one here.</summary>
    public class PointerEventData
    {
    }
}
