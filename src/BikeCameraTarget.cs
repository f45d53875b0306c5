/*
 * Each LateUpdate, after movement, puts this object on the line from bikeFrame to character: 0
 * sits on the frame, 0.5 halfway, 1 on the character.
 */
using UnityEngine;

public class BikeCameraTarget : MonoBehaviour {

    public Transform bikeFrame;
    public Transform character;

    [Range(0f, 1f)]
    public float frameToChar = 0.5f;

    void LateUpdate()
    {
        transform.position = Vector3.Lerp(bikeFrame.position, character.position, frameToChar);
    }
}
