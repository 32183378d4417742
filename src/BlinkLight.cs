/*
 * Makes the object's Halo blink by flipping its enabled flag every blinkDuration seconds, from a
 * coroutine started in Start.
 */
using UnityEngine;
using System.Collections;

public class BlinkLight : MonoBehaviour {

    float blinkDuration = 2.0f;

    // Use this for initialization
    void Start() {
        StartCoroutine(BlinkLed());
    }

    IEnumerator BlinkLed() {
        Component halo = gameObject.GetComponent("Halo");
        // Runs until the coroutine stops, and the first pass flips the initial state at once.
        while (true) {
            ((Behaviour)halo).enabled = !((Behaviour)halo).enabled;
            yield return new WaitForSeconds(blinkDuration);
        }
    }
}
