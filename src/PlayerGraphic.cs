/*
 * Turns the graphic about its local y axis to 0 or 180 degrees over a set time when its facing
 * changes, restarting any turn already in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerGraphic : MonoBehaviour {
    private Coroutine _flipper;
    private bool _faceRight;

    [SerializeField] private float _flipDuration = .5f;

    // --
    public void FlipGraphic(bool faceRight) {
        // Requests for the current facing are ignored. The flag is set as the coroutine begins, so
        // a reversal mid-turn starts from the current angle.
        if(_faceRight == faceRight) return;
        if(_flipper != null) {
            StopCoroutine(_flipper);
        }
        _flipper = StartCoroutine(FlipGraphic(faceRight, _flipDuration));
    }

    // --
    public bool IsFacingRight() {
        return _faceRight;
    }

    #region Flip Graphic
    IEnumerator FlipGraphic(bool faceRight, float duration) {
        _faceRight = faceRight;
        float timer = 0;
        float previousAngle = transform.localEulerAngles.y;
        float targetAngle = 0;
        if(faceRight) {
            targetAngle = 180;
        }
        while(timer < duration) {
            timer += Time.deltaTime;
            float percent = timer / duration;
            Vector3 localEuler = transform.localEulerAngles;
            // Example: with a duration of 0.5 starting from 0, the angle is 90 after 0.25 s.
            // Mathf.Lerp clamps a percent that overshoots 1.
            localEuler.y = Mathf.Lerp(previousAngle, targetAngle, percent);
            transform.localEulerAngles = localEuler;
            yield return null;
        }
        // Snaps to the exact target angle after the loop.
        Vector3 finalEuler = transform.localEulerAngles;
        finalEuler.y = targetAngle;
        transform.localEulerAngles = finalEuler;
    }
    #endregion
}
