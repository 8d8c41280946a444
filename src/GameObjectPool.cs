using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool : MonoBehaviour
{
    [SerializeField] private GameObject m_prefab;
    private List<GameObject> m_objects = new List<GameObject>();

    /// <summary>
    /// Reuses an inactive copy, or makes a new one under the pool.
    /// </summary>
    public T New<T>()
    {
        GameObject obj = m_objects.Find(o => !o.activeSelf);
        if (obj == null)
        {
            obj = Instantiate(m_prefab, transform);
            m_objects.Add(obj);
        }
        obj.SetActive(true);
        return obj.GetComponent<T>();
    }

    public void ClearAll()
    {
        for (int i = 0; i < m_objects.Count; ++i) { m_objects[i].SetActive(false); }
    }
}
