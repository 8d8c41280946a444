using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One booster on the booster tab: its button, its state and its beam.
/// </summary>
public class BoosterEntry : MonoBehaviour
{
    [SerializeField] private BoosterType m_type;
    [SerializeField] private Button m_button;
    [SerializeField] private TextMeshProUGUI m_statusText;
    [SerializeField] private LineScript m_beam;
    [SerializeField] private Transform m_beamTarget;

    private void Start()
    {
        m_button.onClick.AddListener(() => Gameplay.Instance.OnActiveBooster(m_type));
    }

    private void Update()
    {
        float duration = Gameplay.Instance.boosterDurations[(int)m_type];
        float cooldown = Gameplay.Instance.boosterCooldowns[(int)m_type];
        if (duration > 0f)
        {
            m_statusText.text = string.Format("Active {0}s", System.Math.Ceiling(duration));
        }
        else if (cooldown >= 0f)
        {
            m_statusText.text = string.Format("Ready in {0}s", System.Math.Ceiling(cooldown));
        }
        else
        {
            m_statusText.text = "Ready";
        }
        // A cooldown below zero marks the booster ready.
        m_button.interactable = cooldown < 0f;
    }

    public void ShotLightningBeam()
    {
        m_beam.ShotLightningBeam(transform.position, m_beamTarget.position, m_type);
        SoundManager.Instance.PlayBoostEffect();
    }
}
