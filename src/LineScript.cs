/*
 * Plays a booster beam: a LineRenderer drawn between two transforms, tinted by booster type, whose
 * end point is tweened from the start to a target. Update keeps the line on the transforms every
 * frame, so moving endTrans with LeanTween makes the beam grow. When the tween ends a spark
 * appears, and a coroutine hides the spark and the whole object one second later.
 */
using System.Collections;
using System.Collections.Generic;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;

public class LineScript : MonoBehaviour
{
    public Transform startTrans;
    public Transform endTrans;
    public ParticleSystem lightningSpark;
    public LightningBoltPathScript lightningFx;

    LineRenderer lineRenderer;
    // Awake is called when the beam is first activated, before ShotLightningBeam uses the renderer
    void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.SetPosition(0, Vector3.zero);
        lineRenderer.SetPosition(1, Vector3.zero);
    }

    // Update is called once per frame
    void Update()
    {
        if (startTrans != null && endTrans != null)
        {
            lineRenderer.SetPosition(0, startTrans.position);
            lineRenderer.SetPosition(1, endTrans.position);
        }
    }

    public void ShotLightningBeam(Vector3 beginPos, Vector3 targetPos, BoosterType boosterType)
    {
        gameObject.SetActive(true);
        // Both ends sit at the same depth, z 99, and the end starts at beginPos, so the beam grows
        // out from zero length.
        beginPos.z = 99f;
        targetPos.z = 99f;
        startTrans.position = beginPos;
        endTrans.position = beginPos;

        this.gameObject.SetActive(true);

        // new Color() is all zeros, so a booster type not listed below leaves the line and
        // lightning transparent black.
        Color tintColor = new Color();
        Color glowColor = new Color();
        Color tintLineRenderer = new Color();
        switch (boosterType) {
            case BoosterType.Tapx10:
                ColorUtility.TryParseHtmlString("#E9E9ECFF", out tintColor);
                ColorUtility.TryParseHtmlString("#0E31D8FF", out glowColor);
                ColorUtility.TryParseHtmlString("#0405FF", out tintLineRenderer);
                break;
            case BoosterType.Damagex2:
                ColorUtility.TryParseHtmlString("#04FBE7FF", out tintColor);
                ColorUtility.TryParseHtmlString("#28D6EEFF", out glowColor);
                ColorUtility.TryParseHtmlString("#05E7C1", out tintLineRenderer);
                break;
            case BoosterType.Goldx2:
                ColorUtility.TryParseHtmlString("#F97700FF", out tintColor);
                ColorUtility.TryParseHtmlString("#B7D402FF", out glowColor);
                ColorUtility.TryParseHtmlString("#FF8F02", out tintLineRenderer);
                break;
            case BoosterType.Speedx2:
                ColorUtility.TryParseHtmlString("#FF0000FF", out tintColor);
                ColorUtility.TryParseHtmlString("#026BD4FF", out glowColor);
                ColorUtility.TryParseHtmlString("#FF001A", out tintLineRenderer);
                break;
        }
        lineRenderer.startColor = tintLineRenderer;
        lineRenderer.endColor = tintLineRenderer;
        lightningFx.LightningTintColor = tintColor;
        lightningFx.GlowTintColor = glowColor;

        // The 0.5-second tween is the beam's travel time; the spark and HideFx start only when it
        // completes.
        LeanTween.move(endTrans.gameObject, targetPos, 0.5f).setOnComplete(() =>
        {
            lightningSpark.gameObject.SetActive(true);
            StartCoroutine(HideFx(1f));
        });
    }

    /// <summary>
    /// Deactivating this object at the end also stops any coroutine still running on it, so the
    /// beam stays hidden until ShotLightningBeam is called again.
    /// </summary>
    IEnumerator HideFx(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        lightningSpark.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }
}
