using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class CreamParticle : MonoBehaviour {
    [Tooltip("The cream dispenser")]
    public CreamDispenser dispenser;

    /// <summary>
    /// Initial falling speed.
    /// </summary>
    [Tooltip("The initial falling speed.")]
    public float fallInitialSpeed;

    /// <summary>
    /// The default initial acceleration.
    /// </summary>
    [Tooltip("The default initial acceleration.")]
    public float fallAcceleration = 1;
    /// <summary>
    /// The max distance that the particle will travel.
    /// </summary>
    [Tooltip("The max distance that the particle will travel.")]
    public float maxDistance = -1;

    /// <summary>
    /// Tries to simulate an object space fall, by following the movement of the dispenser.
    /// </summary>
    [Tooltip("Tries to simulate an object space fall, by following the movement of the dispenser.")]
    [FormerlySerializedAs("FollowDispenser")]
    public bool followDispenser = true;

    private bool _fall = true;

    private float _currentSpeed;
    private float _distanceCovered;
    private Vector3 _startPos;

    /// <summary>
    /// Start. Stores the starting data and hides this particle from the hierarchy.
    /// </summary>
    void Start() {
        // Store all of the relevant starting data.
        _startPos = transform.position;
        _currentSpeed = fallInitialSpeed;
        gameObject.hideFlags |= HideFlags.HideInHierarchy;
    }

    /// <summary>
    /// If this cream particle is still moving, handle the movement.
    /// </summary>
    void Update() {
        if(!_fall)
            return;

        // The orbit follow fades from the full tap speed at release to zero at landing. With
        // maxDistance at or below zero, this ratio is not meaningful, and the particle stops after
        // one frame.
        float normalizedDist = _distanceCovered / maxDistance;
        if(followDispenser && dispenser.allowRotation) {
            dispenser.Orbit(
                transform,
                (dispenser.rotationSpeed * Time.deltaTime) * Mathf.Lerp(1, 0, normalizedDist)
            );
        }

        // Decelerate
        Decelerate();
        // The movement this frame's update is equal to the current speed, times the time since the last frame did the same.
        Vector3 translationThisUpdate = (Time.deltaTime * _currentSpeed) * Vector3.down;

        transform.Translate(translationThisUpdate);

        // this goes against conservation of energy but it's close enough for simple calculations
        _distanceCovered += translationThisUpdate.magnitude;
        if(maxDistance > 0 && _distanceCovered >= maxDistance) {
            // Retrieve the current position to selectively alter them.
            Vector3 currPos = transform.position;
            // The particle lands exactly maxDistance below where it started, so overshoot within a
            // frame does not sink it below the plane.
            transform.position = new Vector3(currPos.x, _startPos.y, currPos.z) + Vector3.down * maxDistance;
            // Stop the fall.
            _fall = false;
            // Rotation is re-enabled only after the frame ends, so other particles updating in
            // this frame still see the old setting.
            StartCoroutine(AtTheEndOfFrame(() => { dispenser.allowRotation = true; }));
        }

        if (maxDistance < 0)
            _fall = false;
    }

    IEnumerator AtTheEndOfFrame(Action act) {
        yield return new WaitForEndOfFrame();
        act();
    }

    /// <summary>
    /// This method simulates the effect of a deceleration force applied against this object by decreasing its velocity over time.
    /// </summary>
    void Decelerate() {
        // Decelerate the velocity.
        _currentSpeed -= (fallAcceleration * Time.deltaTime);
    }
}
