/*
 * Holds the doubling cube's value and animates the cube. Each value from 2 to 64 has its own mesh
 * rotation. The cube moves between resting, center, top (white) and bottom (black) positions, and
 * lastPosition picks the clip. RequestDoubleCube shows the doubled face in the center and records
 * the offering player in lastPlayerBet. BetAccepted then doubles the value after a feedback delay
 * and moves the cube to that player's position, while BetRejected gives that player the victory.
 * lastPlayerBet also decides who may double next, and 64 is the ceiling.
 */
using System.Collections;
using UnityEngine;

namespace Zalnorel.Backgammon
{
    public class DoublingCube : MonoBehaviour
    {
        /// <summary>
        /// doublingCubeValue starts at 1. It changes only through the doubling in BetAcceptDelay or
        /// the direct set in SetDoubleCube, and match scoring uses it as the multiplier.
        /// </summary>
        [Header("Configuration")]
        public int doublingCubeValue = 1;
        /// <summary>
        /// Delay between each accept or reject event and its matching DelayOver event.
        /// </summary>
        public float timeShowingResponseFeedback;
        public float timeOpponentDecisionMaking;
        public DG.Tweening.Ease dieMovementEase = DG.Tweening.Ease.Linear;
        public float dieMovementTime = 0.5f;

        #region References
        [Header("References")]
        public Transform whitePosition;
        public Transform blackPosition;

        public Transform waitingBetPosition;

        public GameObject dieMesh;

        public Board board;
        public Player whitePlayer;
        public Player blackPlayer;

        public GameObject doubleButton;

        public Animation animationRef;
        #endregion

        /// <summary>
        /// Player who made the most recent double offer, compared with NONE to mean no offer yet.
        /// It decides where the cube moves, who wins on a rejection and who may double next.
        /// </summary>
        [HideInInspector]
        public Player.PlayerColor lastPlayerBet;

        #region Events
        [Header("Events")]
        [Space()]

        [Header("Requests")]
        public UnityEngine.Events.UnityEvent OnChallenge;

        [Space()]
        [Header("Response Accepts")]
        public UnityEngine.Events.UnityEvent OnRequestAccepted;
        public UnityEngine.Events.UnityEvent OnAcceptedDelayOver;

        [Space()]
        [Header("Response Rejects")]
        public UnityEngine.Events.UnityEvent OnRequestRejected;
        public UnityEngine.Events.UnityEvent OnRejectedDelayOver;
        #endregion


        [Space()]

        #region Animations
        [Header("Movement anims")]
        public string restingToCenter;
        public string bottomToCenter;
        public string topToCenter;
        public string centerToTop;
        public string centerToBottom;
        public string restingToTop;
        public string restingToBottom;
        #endregion

        /// <summary>
        /// Where the cube currently sits, so MoveToPosition can pick the clip that starts from that
        /// spot.
        /// </summary>
        private DoublingCubePositions lastPosition;

        /// <summary>
        /// Shows the cube mesh and marks it as resting, so the next move uses a clip that starts
        /// from rest.
        /// </summary>
        public void AppearDie()
        {
            if (dieMesh)
                dieMesh.SetActive(true);

            lastPosition = DoublingCubePositions.Resting;
        }

        /// <summary>
        /// Rotates the mesh to show the given value (2, 4, 8, 16, 32 or 64). Any other value, such
        /// as 1, leaves the rotation unchanged. The cube then moves toward playerColor.
        /// </summary>
        public void SetDoublingCube(int value, Player.PlayerColor playerColor)
        {
            switch (value)
            {
                case 2:
                    Vector3 rotation = new Vector3(0, 0, -180);
                    dieMesh.transform.rotation = Quaternion.Euler(rotation);
                    break;
                case 4:
                    rotation = new Vector3(90, 0, -180);
                    dieMesh.transform.rotation = Quaternion.Euler(rotation);
                    break;
                case 8:
                    rotation = new Vector3(180, 0, -180);
                    dieMesh.transform.rotation = Quaternion.Euler(rotation);
                    break;
                case 16:
                    rotation = new Vector3(270, 0, -180);
                    dieMesh.transform.rotation = Quaternion.Euler(rotation);
                    break;
                case 32:
                    rotation = new Vector3(-180, -90, -90);
                    dieMesh.transform.rotation = Quaternion.Euler(rotation);
                    break;
                case 64:
                    rotation = new Vector3(0, -90, -90);
                    dieMesh.transform.rotation = Quaternion.Euler(rotation);
                    break;
            }

            MoveToPosition(playerColor);
        }

        void MoveToPosition(Player.PlayerColor lastPlayerBetColor)
        {
            // NONE sends the cube to the center, WHITE to the top and BLACK to the bottom. A clip
            // plays only from the listed previous positions. From any other spot, such as Bottom
            // to Top, no clip plays, but lastPosition is still updated.
            switch (lastPlayerBetColor)
            {
                case Player.PlayerColor.NONE:
                    switch (lastPosition)
                    {
                        case DoublingCubePositions.Resting:
                            animationRef.Play(this.restingToCenter);
                            break;
                        case DoublingCubePositions.Bottom:
                            animationRef.Play(this.bottomToCenter);
                            break;
                        case DoublingCubePositions.Top:
                            animationRef.Play(this.topToCenter);
                            break;
                    }

                    lastPosition = DoublingCubePositions.Center;
                    break;

                case Player.PlayerColor.WHITE:
                    switch (lastPosition)
                    {
                        case DoublingCubePositions.Resting:
                            animationRef.Play(this.restingToTop);
                            break;
                        case DoublingCubePositions.Center:
                            animationRef.Play(this.centerToTop);
                            break;
                    }

                    lastPosition = DoublingCubePositions.Top;
                    break;

                case Player.PlayerColor.BLACK:
                    switch (lastPosition)
                    {
                        case DoublingCubePositions.Resting:
                            animationRef.Play(this.restingToBottom);
                            break;
                        case DoublingCubePositions.Center:
                            animationRef.Play(this.centerToBottom);
                            break;
                    }

                    lastPosition = DoublingCubePositions.Bottom;
                    break;
            }
        }

        public void RequestDoubleCube(Player.PlayerColor player)
        {
            OnChallenge.Invoke();

            // Only the shown face doubles here; doublingCubeValue stays unchanged until the offer
            // is accepted. Example: at 2 the cube shows 4 in the center, and acceptance then makes
            // the value 4.
            int newDoublingValue = doublingCubeValue * 2;
            SetDoublingCube(newDoublingValue, Player.PlayerColor.NONE);

            lastPlayerBet = player;
        }

        public void SetDoubleCube(Player.PlayerColor player, int value)
        {
            // NONE is ignored, so neither the value nor the position changes without an owner.
            if (player == Player.PlayerColor.NONE)
                return;

            int newDoublingValue = value;
            // Sets the value directly rather than doubling it, then moves the cube and refreshes
            // the double button.
            doublingCubeValue = value;
            Transform destinationPosition = player == Player.PlayerColor.WHITE ? whitePosition : blackPosition;

            SetDoublingCube(newDoublingValue, player);

            lastPlayerBet = player;

            CheckIfDoubleButtonAvailable();
        }

        public void PlayerRequestDoubleCube()
        {
            RequestDoubleCube(Player.PlayerColor.WHITE);
        }
        #region BetAccept

        public void BetAccepted()
        {
            // Runs as a coroutine so the accept feedback stays on screen for
            // timeShowingResponseFeedback.
            StartCoroutine(BetAcceptDelay());
        }

        IEnumerator BetAcceptDelay()
        {
            yield return null;

            OnRequestAccepted.Invoke();

            yield return new WaitForSeconds(timeShowingResponseFeedback);

            OnAcceptedDelayOver.Invoke();

            // Doubling waits until after the delay, so the value matches the face shown since
            // RequestDoubleCube.
            doublingCubeValue *= 2;

            MoveToPosition(lastPlayerBet);
        }

        #endregion

        #region BetRejected

        public void BetRejected()
        {
            StartCoroutine(BetRejectDelay());
        }

        IEnumerator BetRejectDelay()
        {
            yield return null;

            OnRequestRejected.Invoke();

            yield return new WaitForSeconds(timeShowingResponseFeedback);

            OnRejectedDelayOver.Invoke();
            yield return null;

            // On a rejected offer, the player who offered wins.
            if (lastPlayerBet == Player.PlayerColor.WHITE)
            {
                whitePlayer.Victory();
            }
            else
            {
                blackPlayer.Victory();
            }
        }
        #endregion

        /// <summary>
        /// Shows the white player's double button only when nobody has offered yet or black offered
        /// last. It is hidden during the tutorial, at 64, or after white's own offer.
        /// </summary>
        public void CheckIfDoubleButtonAvailable()
        {
            if (Tutorial.TutorialManager.activateTutorial || doublingCubeValue == 64)
            {
                SetDoubleButton(false);

                return;
            }


            if (lastPlayerBet == Player.PlayerColor.NONE)
            {
                SetDoubleButton(true);
            }

            if (lastPlayerBet == Player.PlayerColor.BLACK)
            {
                SetDoubleButton(true);
            }
            else if (lastPlayerBet == Player.PlayerColor.WHITE)
            {
                SetDoubleButton(false);
            }

        }

        /// <summary>
        /// Same rule for any player: true when no offer is recorded or the last offer came from the
        /// other player, false during the tutorial or once the value is 64. Example: after black
        /// offers, black gets false and white gets true.
        /// </summary>
        public bool CheckIfDoubleAvailable(Player.PlayerColor currentPlayer)
        {

            if (Tutorial.TutorialManager.activateTutorial || doublingCubeValue == 64)
            {

                return false;
            }

            if (lastPlayerBet == Player.PlayerColor.NONE)
            {
                return true;
            }

            if (lastPlayerBet != currentPlayer)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when no button is assigned.
        /// </summary>
        public void SetDoubleButton(bool value)
        {
            if (doubleButton)
                doubleButton.SetActive(value);
        }

    }
}
