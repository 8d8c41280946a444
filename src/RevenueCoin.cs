/*
 * A coin that waits a random 2–4 seconds after spawning, then tweens to the scene object named
 * "target" in 0.2–1 seconds and destroys itself on arrival; that object must exist when Start
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RevenueCoin : MonoBehaviour
{
    [SerializeField]
    private Transform flyTarget;

    // Start is called before the first frame update
    void Start()
    {
        flyTarget = GameObject.Find("target").transform;
        float waitTime = Random.Range(2f, 4f);
        StartCoroutine(FlyTarget(waitTime));
    }

    IEnumerator FlyTarget(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        var speed = Random.Range(0.2f, 1f);
        LeanTween.move(this.gameObject, flyTarget.transform.position, speed).setOnComplete(() => { 
            DestroyObject(this.gameObject);
        });
    }

    // Update is called once per frame
    void Update()
    {
    }
}
