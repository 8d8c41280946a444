using UnityEngine;

public class StaticBar : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Only logs. Unity calls the trigger callback instead of the collision one when either
    /// collider is a trigger.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("On Enter");
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log("On Collison");
    }
}
