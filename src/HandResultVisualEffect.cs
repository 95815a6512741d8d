/*
 * Visual effect whose write-only amount property puts text on a TextMeshPro label, and does
 * nothing when no label is assigned.
 */
using TMPro;
using UnityEngine;

public class HandResultVisualEffect : VisualEffect
{

    [SerializeField]
    TextMeshPro textMesh;

    public string amount
    {

        set
        {
            if (textMesh != null)
            {
                textMesh.text = value;
            }
        }
    }

}
