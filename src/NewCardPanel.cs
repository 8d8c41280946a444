/*
 * Popup that reveals a newly gained card. SetCardId fills its art and text from the record
 * ItemController keeps for that entry. Each OnEnable restarts a timed reveal: a particle burst
 * after one second and the circle-light animation after two. A pointer press is ignored until the
 * reveal ends. After that it plays the close animation, then half a second later hides the panel,
 * turns off the camera's bloom and raises onCloseNewPanel with the card id.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewCardPanel : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private ParticleSystem newCardParticle;
    [SerializeField]
    private Animator circleLight;

    [SerializeField]
    private Image card;

    [SerializeField]
    private Image cardColor;

    [SerializeField]
    private TextMeshProUGUI txtCardName;
    [SerializeField]
    private TextMeshProUGUI txtCardPrice;
    [SerializeField]
    private TextMeshProUGUI txtCardDame;
    [SerializeField]
    private TextMeshProUGUI txtCardNextDame;

    [SerializeField]
    private GameObject txtTitle;

    private int currentBallId = 0;
    private bool showDone;

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Card ids start at 1: the art comes from CardSprite[id - 1], as in ItemEntry, while the text
    /// comes from ItemController entry id.
    /// </summary>
    public void SetCardId(int id) {
        card.sprite = Gameplay.Instance.CardSprite[id-1];
        cardColor.sprite = Gameplay.Instance.CardSprite[id-1];
        currentBallId = id;
        var itemInfo = ItemController.Instance.GetAlienInfo(id);
        // These placeholders are passed by ref, so each one stays on screen unless GetField writes
        // that field's value.
        string name = "Unknow";
        string price = "0";
        string damage = "0x0000";
        string nextDamage = "0x0000";

        itemInfo.GetField(ref name, "Name", null);
        itemInfo.GetField(ref price, "Price", null);
        itemInfo.GetField(ref damage, "Damage", null);
        itemInfo.GetField(ref nextDamage, "NextDamage", null);

        txtCardName.SetText(name);
        txtCardPrice.SetText(price);
        txtCardDame.SetText(damage);
        txtCardNextDame.SetText("+ " + nextDamage);
}
    void OnEnable()
    {
        newCardParticle.Stop();
        newCardParticle.gameObject.SetActive(true);
        StartCoroutine(ShowParticle(1f));
        StartCoroutine(ShowCircleLight(2f));
        showDone = false;
        txtTitle.SetActive(true);
    }

    IEnumerator ShowParticle(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        newCardParticle.Play();
    }

    IEnumerator ShowCircleLight(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        showDone = true;
        circleLight.SetTrigger("ShowCard");
    }


    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Closes at once, without the close animation, the bloom change or the onCloseNewPanel event.
    /// </summary>
    void OnMouseDown()
    {
        this.gameObject.SetActive(false);
        newCardParticle.Stop();
        newCardParticle.gameObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!showDone)
            return;
        GetComponent<Animator>().SetTrigger("ClosePopup");
        txtTitle.SetActive(false);
        StartCoroutine(ClosePopup(0.5f));
    }

    IEnumerator ClosePopup(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.gameObject.SetActive(false);
        newCardParticle.Stop();
        newCardParticle.gameObject.SetActive(false);
        Camera.main.GetComponent<Kino.Bloom>().enabled = false;
        onCloseNewPanel?.Invoke(currentBallId);
    }

    /// <summary>
    /// Listeners receive the id last given to SetCardId.
    /// </summary>
    public delegate void OnCloseNewPanel(int ballId);
    public event OnCloseNewPanel onCloseNewPanel;
}
