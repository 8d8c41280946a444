// Stand-in for the LeanTween tweening library: moves an object over game time, then calls back.
using System;
using UnityEngine;

public static class LeanTween
{
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var tween = gameObject.AddComponent<LTDescr>();
        tween.m_from = gameObject.transform.position;
        tween.m_to = to;
        tween.m_time = time;
        return tween;
    }
}

public class LTDescr : MonoBehaviour
{
    internal Vector3 m_from, m_to;
    internal float m_time, m_elapsed;
    Action m_onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        m_onComplete = onComplete;
        return this;
    }

    void Update()
    {
        m_elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(m_time > 0f ? m_elapsed / m_time : 1f);
        transform.position = m_from + (m_to - m_from) * t;
        if (t < 1f) { return; }
        Destroy(this);
        m_onComplete?.Invoke();
    }
}
