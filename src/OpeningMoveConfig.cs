/*
 * Asset holding a list of opening move behaviors, editable in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "OpeningMoveConfig", fileName = "New OpeningMoveConfig")]
public class OpeningMoveConfig : ScriptableObject {
    public OpeningMove[] openingMoveBehaviors;
}
