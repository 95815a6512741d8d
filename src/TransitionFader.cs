/*
 * Adds nothing of its own; all behaviour comes from VisualEffect.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransitionFader : VisualEffect
{
}
