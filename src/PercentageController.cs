/*
 * Shows the progress of one AsyncOperation as rounded percentage text.
 */
using TMPro;
using UnityEngine;

public class PercentageController : MonoBehaviour
{
    public static PercentageController Instance;

    [SerializeField]
    private TMP_Text percentageText;

    AsyncOperation operation;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if(operation != null && !operation.isDone)
        {
            // Unity's progress reaches 0.9 before activation, so 0.45 shows 50%.
            float progress = Mathf.Clamp01(operation.progress) * 100 / 0.9f;

            percentageText.text = Mathf.Round(progress) + "%";
        }
    }

    public void SetOperation(AsyncOperation operation)
    {
        this.operation = operation;
    }
}
