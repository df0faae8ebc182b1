/*
 * Keeps a sibling ParticleSystem animating while Time.timeScale is 0 by simulating it forward by
 * the real time since the last frame; when the game is not paused it only records that time.
 */
using UnityEngine;

public class ParticleUnscaledTime : MonoBehaviour {
    private ParticleSystem particles;
    private double unscaledTimeTick = 0.0;

    void Awake() {
        particles = gameObject.GetComponent<ParticleSystem>();
    }

    void Update() {

        if (Time.timeScale <= 0) {
            float simulateTime = Time.realtimeSinceStartup - (float)unscaledTimeTick;
            unscaledTimeTick = Time.realtimeSinceStartup;
            particles.Simulate(simulateTime, true, false);
        }
        else {
            unscaledTimeTick = Time.realtimeSinceStartup;
        }
    }
}
