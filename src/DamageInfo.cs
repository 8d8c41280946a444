using UnityEngine;

/// <summary>
/// A damage hint: rises for a second, then is gone.
/// </summary>
public class DamageInfo : MonoBehaviour
{
    public enum DamageType { Normal, Crit }

    private void Start()
    {
        Destroy(gameObject, 1f);
    }

    private void Update()
    {
        transform.localPosition += new Vector3(0f, 60f * Time.deltaTime, 0f);
    }
}
