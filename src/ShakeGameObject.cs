/*
 * Jitters the object every frame around the local position and rotation captured on enable, and
 * restores both on disable. The position moves within a sphere whose radius is ShakeIntensity.
 */
using UnityEngine;

public class ShakeGameObject : MonoBehaviour
{

    #region Privates
    private Vector3 startPosition;
    private Quaternion startRotation;
    #endregion

    #region Inspector Editables
    [SerializeField]
    private float ShakeIntensity = 0.3f;
    #endregion


    // Use this for initialization
    void OnEnable()
    {
        startPosition = transform.localPosition;
        startRotation = transform.rotation;
    }

    void OnDisable()
    {
        transform.localPosition = startPosition;
        transform.rotation = startRotation;
    }

    // Update is called once per frame
    void Update()
    {
        transform.localPosition = startPosition + Random.insideUnitSphere * ShakeIntensity;
        // Each raw quaternion component is moved directly by up to ±0.2 × ShakeIntensity. With the
        // default 0.3 that is ±0.06 per component.
        transform.rotation = new Quaternion(startRotation.x + Random.Range(-ShakeIntensity, ShakeIntensity) * .2f,
                                            startRotation.y + Random.Range(-ShakeIntensity, ShakeIntensity) * .2f,
                                            startRotation.z + Random.Range(-ShakeIntensity, ShakeIntensity) * .2f,
                                            startRotation.w + Random.Range(-ShakeIntensity, ShakeIntensity) * .2f);

    }
}
