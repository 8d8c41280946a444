/*
 * Plays game sounds through a single AudioSource on the singleton's object. Every Play method goes
 * through PlaySound, which stops whatever is playing first, so a new sound always cuts off the
 * previous one.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private AudioSource audioSource;
    public AudioClip tabSelect;
    public AudioClip moneyIn;
    public AudioClip moneyDrop;
    public AudioClip levelUp;
    public AudioClip boostEffect;
    public AudioClip boom;

    private AudioClip prevClip;
    private static SoundManager s_instance;

    public SoundManager() { }

    public static SoundManager Instance {
        get
        {
            // A SoundManager with an AudioSource must be in the scene at first access; the source
            // is cached along with the instance.
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<SoundManager>();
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

    void PlaySound(AudioClip clip, float volume, bool isLoop = false)
    {
        // Uses the singleton's source even when called on a different SoundManager object.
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
        PlaySound(tabSelect, 1);
    }

    public void PlayMoneyIn() {
        PlaySound(moneyIn, 1);
    }

    public void PlayMoneyDrop() {
        PlaySound(moneyDrop, 1);
    }

    public void PlayLevelUp() {
        PlaySound(levelUp, 1);
    }

    public void PlayBoostEffect() {
        PlaySound(boostEffect, 1);
    }

    public void PlayBoomFx() {
        PlaySound(boom, 1);
    }
}
