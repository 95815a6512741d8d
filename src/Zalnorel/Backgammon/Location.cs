/*
 * Describes one playable location as an asset: its unlock level, its art for the board, checkers
 * and dice, its post-process profile and its audio ID. The Locations visuals read these fields
 * from the selected location. LocationGoalManager overwrites UnlockLevel from the title data at
 * login and sorts locations with CompareTo.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zalnorel.Backgammon.Goals;

namespace Zalnorel.Backgammon
{
    [CreateAssetMenu(menuName = "Location", fileName = "New Location")]
    public class Location : ScriptableObject, IComparable<Location>
    {
        [Header("Location Settings")]
        public string levelID;
        public string locationName;
        /// <summary>
        /// This is replaced at login by the level in the matching LocationInfo, if there is one.
        /// </summary>
        public int UnlockLevel = 0;
        public string stringNameId;

        [Header("Presentation")]
        public Sprite textImage;
        public Sprite backImage;
        public Sprite UISprite;
        public Sprite UITextSprite;

        [Header("Board")]
        public Material boardFaceMaterial;
        public Material boardMaterial;
        public Color whiteBearOffColor;
        public Color blackBearOffColor;
        public Color highlightColor;
        public float highlightIntensity = 1.2f;
        public Color highlightPointColor;

        [Header("Checker")]
        public Sprite whiteCheckerSprite;
        public Sprite blackCheckerSprite;
        public Color checkerHighlightColor;

        [Header("Dice")]
        public Texture diceTexture;
        public Texture diceMasteredTexture;
        public Color diceDotColor;
        public Color diceMasteredDotColor;
        public Color diceDotColorUsed;
        public Sprite diceIcon;
        public GameObject diceMasteredVFX;

        [Header("Post Process")]
        public PostProcessProfile postProcessEffect;

        [Header("Audio")]
        public string audioItemID;

        /// <summary>
        /// This is an auto-property, so Unity does not serialize it. It is false until Lock runs.
        /// </summary>
        public bool Locked { get; private set; }
        /// <summary>
        /// The value is looked up on User each time it is read; it is not cached.
        /// </summary>
        public bool Mastered { get { return User.Instance.MasteredLocation(levelID); } }

        public void Lock()
        {
            Locked = true;
        }

        public void Unlock()
        {
            Locked = false;
        }

        // Comparison for sorting by unlock level
        public int CompareTo(Location other)
        {
            // Sorting is ascending, so locations with lower unlock levels come first.
            return UnlockLevel.CompareTo(other.UnlockLevel);
        }
    }
}
