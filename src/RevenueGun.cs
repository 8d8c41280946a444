/*
 * Spawns bursts of physics coins at its own position. Each time more than interval seconds have
 * passed, it fires another burst, up to loopCount in total. Each burst releases a random number of
 * coins, each after a short random delay and with a random upward push.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RevenueGun : MonoBehaviour
{
    [SerializeField]
    private GameObject coin;
    [SerializeField]
    private float interval;
    [SerializeField]
    private int loopCount;

    public int minCoinAtOnce;
    public int maxCoinAtOnce;
    private float time;
    private int countLoop;
    
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        if (time > interval && countLoop < loopCount) {
            countLoop++;
            time = 0f;
            // The int overload of Random.Range excludes the maximum, so min 3 and max 6 give 3, 4
            // or 5 coins.
            int numCoin = Random.Range(minCoinAtOnce, maxCoinAtOnce);
            for (int i = 0; i < numCoin; i++) {
                var delay = Random.Range(0f, 0.5f);
                StartCoroutine(CreateCoinWithDelay(delay));
            }
        }
    }

    IEnumerator CreateCoinWithDelay(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        var coinPref = Instantiate(coin);
        coinPref.transform.position = this.transform.position;
        coinPref.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-10000, 10000), Random.Range(9500, 25000)));
        // Each spawned coin is destroyed 10 seconds after creation unless something removes it
        // sooner.
        DestroyObject(coinPref.gameObject, 10f);
    }
}
