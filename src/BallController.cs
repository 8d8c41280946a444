using BigNumbers;
using UnityEngine;
using UnityEngine.UI;

public class BallController : MonoBehaviour
{
    public RectTransform rectTransform;
    public Rigidbody2D rigidbody2D;
    public Image image;
    public TrailRenderer trailRenderer;
    private BigNumber m_damage;
    private float m_rewardFactor;
    private float m_speed;

    public void SetInfo(float length, BigNumber dps, float rewardFactor)
    {
        trailRenderer.time = length;
        m_damage = dps;
        m_rewardFactor = rewardFactor;
    }

    private void Update()
    {
        Vector2 vel = rigidbody2D.velocity;
        // The speed it was thrown with, kept through every bounce.
        if (m_speed == 0f) { m_speed = vel.magnitude; }
        float speed = m_speed * (Gameplay.Instance.IsActiveBooster(BoosterType.Speedx2) ? 2f : 1f);
        rigidbody2D.velocity = Gameplay.Instance.SteerToShape(rectTransform.anchoredPosition, vel).normalized * speed;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // A shape's collider sits on its child.
        Transform parent = collision.collider.transform.parent;
        CustomShape shape = parent != null ? parent.GetComponent<CustomShape>() : null;
        if (shape != null)
        {
            shape.Hit(m_damage * (Gameplay.Instance.IsActiveBooster(BoosterType.Damagex2) ? 2 : 1), m_rewardFactor);
        }
    }
}
