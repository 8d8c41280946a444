using UnityEngine;

/// <summary>
/// Scene-wide sound player with one AudioSource, so only one clip plays at a time.
/// </summary>
public class TorriVik1 : MonoBehaviour
{
    private AudioSource audioSource;
    public AudioClip tabSelect;
    public AudioClip moneyIn;
    public AudioClip moneyDrop;
    public AudioClip levelUp;
    public AudioClip boostEffect;
    public AudioClip boom;

    private AudioClip prevClip;
    private static TorriVik1 s_instance;

    public TorriVik1() { }

    public static TorriVik1 Instance {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<TorriVik1>();
                // The AudioSource is fetched only in this getter, so it is set only when Instance
                // is used first to locate the object.
                s_instance.audioSource = s_instance.gameObject.GetComponent<AudioSource>();
            }
            return s_instance;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Stops whatever is playing before starting the new clip; a new sound cuts off the previous
    /// one.
    /// </summary>
    void Speak(AudioClip clip, float volume, bool isLoop = false)
    {
        Instance.audioSource.Stop();
        s_instance.audioSource.clip = clip;
        s_instance.audioSource.volume = volume;
        s_instance.audioSource.loop = isLoop;
        s_instance.audioSource.Play();
    }

    public void Stop() {
        Instance.audioSource.Stop();
    }

    public void PlaySelectTab() {
        Speak(tabSelect, 1);
    }

    public void PlayMoneyIn() {
        Speak(moneyIn, 1);
    }

    public void PlayMoneyDrop() {
        Speak(moneyDrop, 1);
    }

    public void PlayLevelUp() {
        Speak(levelUp, 1);
    }

    public void PlayBoostEffect() {
        Speak(boostEffect, 1);
    }

    public void PlayBoomFx() {
        Speak(boom, 1);
    }
}
