/*
 * Shakes the camera when the player explodes. Start waits for GameManager and PlayerController,
 * then registers UpdateContactDeadPosition on ExplodeEvent. That handler stores the contact point
 * and starts a shake that swings the camera between its position and an offset along that point's
 * direction until the duration runs out, then restores the position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CameraFX : MonoBehaviour
{
    public static CameraFX instance;

    

    /// <summary>
    /// Last explosion point received; its direction sets the shake direction.
    /// </summary>
    public Vector3 ContactPoint = Vector3.zero;

    Vector3 originalCameraPosition;

    float shakeAmtX;
    float shakeAmtY;

    Camera mainCamera;

    IEnumerator ShakeRoutine;

    IEnumerator Start()
    {
        mainCamera = Camera.main;

        if (instance == null) instance = this;
        while (GameManager.instance == null || PlayerController.instance == null)
        {
            yield return null;
        }
        PlayerController.instance.ExplodeEvent += this.UpdateContactDeadPosition;
    }


    public void DeadPlayerShake()
    {
        // The offset is 0.25 along the contact point's direction, so a zero point gives no
        // movement. With speed 20, t goes from 0 to 1 in about 0.05 s, so the 0.25 s duration
        // gives about two and a half round trips.
        StartCoroutine(ShakeScreenRoutine(ContactPoint.normalized * 0.25f, 0.00f, 0.25f, 20.00f));
    }

    public void UpdateContactDeadPosition(Vector3 ColliderPoint)
    {
        ContactPoint = ColliderPoint;
        DeadPlayerShake();
    }

    void WallPlayerShake(Vector3 ColliderPoint)
    {
    }

    IEnumerator ShakeScreenRoutine(Vector3 OffSet, float Delay, float ShakeDuration, float ShakeSpeed)
    {

        // The start position is captured once; each step interpolates between it and the target,
        // keeping the original z.
        originalCameraPosition = transform.position;
        float TimeToEnd = Time.timeSinceLevelLoad + ShakeDuration;

        Vector3 TargetPosition = new Vector3(originalCameraPosition.x + OffSet.x, originalCameraPosition.y + OffSet.y, originalCameraPosition.z);

        float t = 0;

        // The duration is checked only between full swings, so a shake can run past TimeToEnd by
        // up to one swing.
        while (Time.timeSinceLevelLoad < TimeToEnd)
        {
            while (t < 1f)
            {

                t += ShakeSpeed * Time.deltaTime;
                transform.position = Vector3.Lerp(originalCameraPosition, TargetPosition, t);
                yield return new WaitForFixedUpdate();

            }
            while (t > 0f)
            {
                t -= ShakeSpeed * Time.deltaTime;
                transform.position = Vector3.Lerp(originalCameraPosition, TargetPosition, t);
                yield return new WaitForFixedUpdate();
            }
        }

        // Restores the exact start position after the last swing.
        transform.position = originalCameraPosition;
        ShakeRoutine = null;

    }
}
