/*
 * Turns single-pointer presses and releases into board events. A press that does not start over UI
 * is recorded by finger id and raycast into the scene, firing onClickSomething for a hit
 * BoardPosition. A release of a recorded finger fires onReleaseSomething with the BoardPosition
 * under it, or with null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Zalnorel.Backgammon
{
    public class InputHandler : MonoBehaviour
    {
        [Header("Configuration")]
        [SerializeField]
        LayerMask layerMask;
        [SerializeField]
        private CheckerHolderUnityEvent onClickSomething;
        [SerializeField]
        private CheckerHolderUnityEvent onReleaseSomething;

        [Header("Scene References")]
        [SerializeField]
        Camera gameCamera;

        private List<int> validInputs;

        private void Awake()
        {
            // Only one touch is reported at a time.
            Input.multiTouchEnabled = false;
            validInputs = new List<int>();
        }

        void Update()
        {
           HandleTouch();
        }

        /// <summary>
        /// Mouse version of HandleTouch using id -1, which EventSystem treats as the mouse pointer.
        /// Releases are ignored while the tutorial runs.
        /// </summary>
        void HandleMouseInput()
        {
            if (Input.GetButtonDown("Fire1"))
            {
                OnTouchDown(-1, Input.mousePosition);
            }
            else if (!Zalnorel.Backgammon.Tutorial.TutorialManager.activateTutorial && Input.GetButtonUp("Fire1"))
            {
                OnTouchUp(-1, Input.mousePosition);
            }
        }

        void HandleTouch()
        {
            foreach (var touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    OnTouchDown(touch.fingerId, touch.position);
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    OnTouchUp(touch.fingerId, touch.position);
                }
            }
        }

        void OnTouchDown(int fingerId, Vector3 position)
        {
            // Presses over UI are dropped and not recorded, so their releases are ignored too.
            if (EventSystem.current.IsPointerOverGameObject(fingerId)) return;

            validInputs.Add(fingerId);
            RaycastHit hit;
            Ray ray = gameCamera.ScreenPointToRay(position);
            Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
            if (hit.collider != null)
            {             
                BoardPosition bp = hit.collider.GetComponent<BoardPosition>();
                if (bp != null)
                {
                    onClickSomething.Invoke(bp);
                }                
            }
        }

        void OnTouchUp(int fingerId, Vector3 position)
        {
            // Only fingers whose press was accepted produce a release.
            if (validInputs.Contains(fingerId) == false) return;

            validInputs.Remove(fingerId);
            RaycastHit hit;
            Ray ray = gameCamera.ScreenPointToRay(position);
            Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
            if (hit.collider != null)
            {
                BoardPosition bp = hit.collider.GetComponent<BoardPosition>();
                // bp is null when the hit collider has no BoardPosition, so listeners must handle
                // null here as well as on a miss.
                onReleaseSomething.Invoke(bp);
            }
            else
            {
                onReleaseSomething.Invoke(null);
            }
        }
    }

}

/// <summary>
/// Serializable subclass so the event can be assigned in the Inspector.
/// </summary>
[System.Serializable]
public class CheckerHolderUnityEvent : UnityEngine.Events.UnityEvent<Zalnorel.Backgammon.BoardPosition>
{ }
