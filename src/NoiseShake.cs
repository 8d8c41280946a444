/*
 * Shakes this object with random offsets for a set duration, then sets its RectTransform offsets
 * to zero. PlayShake restarts the shake, and Reset restores the starting position and ends a
 * running shake at its next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NoiseShake : MonoBehaviour
{
    public float duration = 0.5f;
    public float magnitude = 0.1f;

    Vector3 beginCamPos = Vector3.zero;
    RectTransform beginRectPos;

    public bool test;
    bool hasReset = false;

    public void PlayShake() {
        StopAllCoroutines();
        hasReset = false;
        StartCoroutine("Shake");
    }

    // Start is called before the first frame update
    void Start()
    {
        beginCamPos = transform.position;
        beginRectPos = transform.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (test) {
            PlayShake();
        }
    }

    IEnumerator Shake() {
        float elapsed = 0.0f;

        Vector3 originalCamPos = transform.position;

        while (elapsed < duration && !hasReset) {

            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // The damper is 1 for the first 75% of the duration, then falls linearly to 0; at
            // 87.5% it is 1 − (4 × 0.875 − 3) = 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1f);

            // map value to [-1, 1]
            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            // The offset is set as an absolute x and y rather than added to the start position;
            // only z is kept.
            transform.position = new Vector3(x, y, originalCamPos.z);

            yield return null;
        }

        transform.GetComponent<RectTransform>().anchoredPosition = beginRectPos.anchoredPosition;
        // Zero offsets make the RectTransform match its anchors exactly once the shake ends.
        transform.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
        transform.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
    }

    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is reset.
    /// </summary>
    public void Reset() {
        transform.position = beginCamPos;
        hasReset = true;
    }
}
