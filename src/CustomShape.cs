using BigNumbers;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class CustomShape : MonoBehaviour
{
    [SerializeField] private UIPolygon m_polygon;
    [SerializeField] private PolygonCollider2D m_collider;
    [SerializeField] private TextMeshProUGUI m_hpText;
    [SerializeField] private GameObject m_bossMark;
    private BigNumber m_hp;
    private int m_sides;
    private int m_gridIdx;
    private int m_rotation;

    public bool IsBoss
    {
        get { return m_bossMark.activeSelf; }
        set { m_bossMark.SetActive(value); }
    }

    public void SetInfo(BigNumber hp, BigNumber maxHp, int sides, int gridIdx, int rotation)
    {
        m_hp = hp;
        m_sides = sides;
        m_gridIdx = gridIdx;
        m_rotation = rotation;
        float[] distances = new float[sides + 1];
        System.Array.Fill(distances, 1f);
        m_polygon.DrawPolygon(sides, distances, rotation);
        m_polygon.SetPolygonCollider2D(m_collider);
        // Grid cells run from the map's corner; the map holder's origin is its centre.
        transform.localPosition = Gameplay.Instance.GetStartLocation(gridIdx) - new Vector2(250f, 220f);
        m_hpText.text = hp.ToString();
        m_bossMark.SetActive(false);
        // A shape saved destroyed comes back inactive.
        gameObject.SetActive(hp > 0);
    }

    public void Hit(BigNumber damage, float rewardFactor)
    {
        BigNumber dealt = damage < m_hp ? damage : m_hp;
        m_hp -= dealt;
        m_hpText.text = m_hp.ToString();
        Gameplay.Instance.GainExp(dealt);
        Gameplay.Instance.GainGold(dealt * rewardFactor * (Gameplay.Instance.IsActiveBooster(BoosterType.Goldx2) ? 2 : 1));
        DamageHintMgr.Instance.AddDamageInfo(dealt.ToString(), transform.position, DamageInfo.DamageType.Normal);
        if (m_hp <= 0) { gameObject.SetActive(false); }
    }

    public JObject ToJson()
    {
        return new JObject
        {
            { "sides", m_sides },
            { "gridIdx", m_gridIdx },
            { "rotation", m_rotation },
            { "hp", m_hp.ToExpString() }
        };
    }
}
