/*
 * Represents one backgammon checker: it creates and registers itself per color, moves with DOTween
 * tweens, and plays its capture animation. PlaceChecker spawns a checker under a BoardPosition and
 * slides it in at triple speed, and DelaySetup restores the normal speed a second later. Every
 * MoveTo call shares one tween id, so a new move replaces the one still running. Select, Deselect,
 * the drag methods and the capture flow mostly forward to serialized UnityEvents and highlight
 * objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Zalnorel.Backgammon.Locations;

namespace Zalnorel.Backgammon
{
	public class Checker : MonoBehaviour
	{
		[HeaderAttribute("Configuration")]
		[SerializeField] UnityEvent onSelected;
		[SerializeField] UnityEvent onDeselected;
		[SerializeField] UnityEvent onCapture;
		[SerializeField] UnityEvent onDragStart;
		[SerializeField] UnityEvent onDragCancel;
		[SerializeField] AnimationClip captureAnimation;
		[SerializeField] private float captureActionDelayMultiplier = 1;
		[HeaderAttribute("Movement")]
		public float moveSpeed;
		public Ease moveEase;
		[HeaderAttribute("Components")]
		[SerializeField] private GameObject highlight;
		[SerializeField] private GameObject highlightCanMove;
		[SerializeField] private GameObject highlightWildDice;
		[SerializeField] private GameObject trail;
		[SerializeField] private GameObject visualParent;

		/// <summary>
		/// Per-color registries shared by all checkers: PlaceChecker adds each spawned checker to
		/// its color's list and OnDestroy removes it, so a checker whose color is NONE enters
		/// neither list.
		/// </summary>
		private static List<Checker> whiteCheckers;
		private static List<Checker> blackCheckers;

		private static List<Checker> WhiteCheckers {
			get {
				if (whiteCheckers == null)
				{
					whiteCheckers = new List<Checker>(15);
				}
				return whiteCheckers;
			}
		}
		private static List<Checker> BlackCheckers {
			get {
				if (blackCheckers == null)
				{
					blackCheckers = new List<Checker>(15);
				}
				return blackCheckers;
			}
		}

		[HideInInspector]
		public Player.PlayerColor player;
		private bool selected;

		private BoardPosition boardPosition;
		/// <summary>
		/// The setter also re-parents the checker under the new holder's transform; PlaceChecker
		/// writes the backing field directly because Instantiate has already parented the checker
		/// there.
		/// </summary>
		public BoardPosition Position {
			get {
				return boardPosition;
			}
			set {
				boardPosition = value;
				transform.SetParent(boardPosition.transform);
			}
		}
		public bool IsSelected { get { return selected; } }

		private Board board;
		private Animation animation;
		private CheckerVisual checkerVisual;

		void Awake()
		{
			animation = GetComponent<Animation>();
			checkerVisual = GetComponent<CheckerVisual>();
		}

		/// <summary>
		/// Start runs after PlaceChecker has assigned player, so ChangeTag sees the real color.
		/// Board is looked up only here, so EnableCanMoveHighlight depends on Start having run.
		/// </summary>
		void Start()
		{
			board = GetComponentInParent<Board>();
			ChangeTag();
			
		}

		void OnDestroy()
		{
			if( player == Player.PlayerColor.WHITE ) WhiteCheckers.Remove(this);
			else if( player == Player.PlayerColor.BLACK ) BlackCheckers.Remove(this);

			// Stops any move tween that still targets this transform, using the same instance-id
			// key that MoveTo sets.
			DOTween.Kill(GetInstanceID());
		}

		/// <summary>
		/// Spawns a checker under holder, starting above it at a fixed local offset and tweening
		/// down to the holder. A white checker on a holder with positive world z, or a black one on
		/// a holder with negative z, starts at local z 3 instead of -0.5.
		/// </summary>
		public static Checker PlaceChecker(Checker prefab, Player.PlayerColor player, BoardPosition holder) {
			var localPos = new Vector3(0.5f, 1.2f, -0.5f);

			var playerDown = player == Player.PlayerColor.WHITE && holder.transform.position.z > 0;
			var playerUp = player == Player.PlayerColor.BLACK && holder.transform.position.z < 0;

			if(playerDown || playerUp){
				localPos = new Vector3(0.5f, 1.2f, 3);
			}

			// The spawn position passed here is overwritten a few lines below by the local offset.
			var checker = Instantiate(prefab, new Vector3(-1.5f, 5, 1), Quaternion.identity, holder.transform);
			checker.ActivateVisual();
			checker.trail.SetActive(false);

			// The original speed is kept so DelaySetup can restore it after the fast entry move;
			// the trail stays hidden until then.
			float tempSpeed = checker.moveSpeed;
			checker.moveSpeed = tempSpeed * 3;

			checker.transform.localPosition = localPos;
			checker.MoveTo(holder.transform.position);
			checker.StartCoroutine(checker.DelaySetup(tempSpeed));

			checker.boardPosition = holder;
			checker.player = player;

			if (player == Player.PlayerColor.WHITE) WhiteCheckers.Add(checker);
			else if (player == Player.PlayerColor.BLACK) BlackCheckers.Add(checker);

			return checker;
		}

		/// <summary>
		/// Waits a fixed one second whatever the entry move's real duration is, then shows the
		/// trail and puts back the normal speed.
		/// </summary>
		public IEnumerator DelaySetup(float tempSpeed){
			yield return new WaitForSeconds(1f);

			trail.SetActive(true);

			moveSpeed = tempSpeed;
		}

		/// <summary>
		/// Only the can-move particle color changes; the wild-dice highlight keeps its own color.
		/// </summary>
		public void ChangeHighlightColor (Color c) {
            var particleMain = highlightCanMove.GetComponent<ParticleSystem>().main;
            particleMain.startColor = c;
		}

		public void EnableHighlight (bool enabled) {
			highlight.SetActive (enabled);
		}

		/// <summary>
		/// Picks between the wild-dice and the normal can-move highlight from the board's current
		/// usedWildDice flag, so switching the flag while a highlight is on leaves the other object
		/// active.
		/// </summary>
		public void EnableCanMoveHighlight (bool enabled) {
			if (board.usedWildDice) {
				highlightWildDice.SetActive (enabled);
			} else {
				highlightCanMove.SetActive (enabled);
			}
		}

		public void SetSpriteOrderInLayer(int order)
		{
			checkerVisual.SetSpriteOrderInLayer(order);
		}

		/// <summary>
		/// Any color other than WHITE, NONE included, is tagged as an AI checker.
		/// </summary>
		private void ChangeTag () {
			if (player == Player.PlayerColor.WHITE) {
				gameObject.tag = "PlayerChecker";
			} else {
				gameObject.tag = "AiChecker";
			}
		}
		
		public Checker Select()
		{
			selected = true;
			onSelected.Invoke();
			EnableCanMoveHighlight(false);
			return this;
		}

		public void DragStart () {
			onDragStart.Invoke();
		}

		public void DragCancel () {
			onDragCancel.Invoke();
		}

		public void Deselect()
		{
			selected = false;
			onDeselected.Invoke();
		}

		public void PlayAnimation (AnimationClip clip) {
			animation.Stop();
			animation.clip = clip;
			animation.Play();
		}

		/// <summary>
		/// Queues by clip name, so the clip must already be one of the Animation component's clips.
		/// </summary>
		public void PlayAnimationQueue (AnimationClip clipToEnqueue) {
			animation.PlayQueued(clipToEnqueue.name);
		}

		/// <summary>
		/// Each move, tweened or teleported, kills the previous tween with the same id, so only the
		/// latest target counts.
		/// </summary>
		public void MoveTo (Vector3 position, Action<Checker> onMovementEndCallback = null, bool teleport = false) {
			if (!teleport) 
			{	
				DOTween.Kill(GetInstanceID());
				var tweenCore = transform
					.DOMove(position, moveSpeed)
					.SetSpeedBased()
					.SetEase(moveEase)
					.SetId(GetInstanceID());
				if (onMovementEndCallback != null) {
					tweenCore.OnComplete( () => onMovementEndCallback(this) );	
				}
			} else {
				DOTween.Kill(GetInstanceID());
				transform.position = position;
				StartCoroutine(DelayedEndCallback(onMovementEndCallback));
			}
		}

		IEnumerator DelayedEndCallback(Action<Checker> onMovementEndCallback = null)
		{
			yield return null;
			if (onMovementEndCallback != null)
			{
				onMovementEndCallback(this);
			}
		}

		public void CaptureEnemy(Action<Checker> captureCallback)
		{
			PlayAnimation(captureAnimation);
			StartCoroutine(WarnEndOfAnimation(captureAnimation, captureCallback));
		}

		/// <summary>
		/// Waits the clip length scaled by captureActionDelayMultiplier; for example, a 1.2 s clip
		/// with multiplier 0.5 fires the callback after 0.6 s. The callback runs before onCapture.
		/// </summary>
		private IEnumerator WarnEndOfAnimation(AnimationClip clip, Action<Checker> animationOverCallBack)
		{
			yield return new WaitForSeconds(clip.length * captureActionDelayMultiplier);
			animationOverCallBack(this);
			onCapture.Invoke();
		}

		public void DeactivateVisual () {
			if (visualParent != null) {
				visualParent.SetActive(false);
			}
		}

		public void ActivateVisual () {
			if (visualParent != null) {
				visualParent.SetActive(true);
			}
		}

	}
}
