using TMPro;
using UnityEngine;

public class DamageHintMgr : MonoBehaviour
{
    private static DamageHintMgr s_instance;
    [SerializeField] private TextMeshProUGUI m_hintPrefab;

    public static DamageHintMgr Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<DamageHintMgr>();
            }
            return s_instance;
        }
    }

    public void AddDamageInfo(string text, Vector3 worldPos, DamageInfo.DamageType type)
    {
        TextMeshProUGUI hint = Instantiate(m_hintPrefab, transform);
        hint.transform.position = worldPos;
        hint.transform.localScale = Vector3.one * (type == DamageInfo.DamageType.Crit ? 1.5f : 1f);
        hint.text = text;
        hint.gameObject.SetActive(true);
    }
}
