using UnityEngine;

public class SpecialEffectsScript : MonoBehaviour
{
    private static SpecialEffectsScript s_instance;
    [SerializeField] private GameObject m_explosionPrefab;
    [SerializeField] private NoiseShake m_shakePanel;

    /// <summary>
    /// pos is a point of the canvas, where this object sits.
    /// </summary>
    public static void MakeExplosion(Vector3 pos)
    {
        if (s_instance == null)
        {
            s_instance = FindObjectOfType<SpecialEffectsScript>();
        }
        GameObject obj = Instantiate(s_instance.m_explosionPrefab, s_instance.transform);
        obj.transform.localPosition = pos;
        obj.SetActive(true);
        Destroy(obj, 1f);
        SoundManager.Instance.PlayBoomFx();
        s_instance.m_shakePanel.PlayShake();
    }
}
