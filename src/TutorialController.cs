/*
 * Drives a two-stage beginner hint: a blinking tap marker at a given position, then a blinking buy
 * marker that follows a shop item's buy button until ball level 1 is bought. ShowTutorialBeginner
 * must run first to store the price and entry; Update then reads Gameplay each frame to advance
 * the stage.
 */
using BigNumbers;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    private static TutorialController s_instance;
    [SerializeField] private SpriteRenderer m_tapHere;
    [SerializeField] private SpriteRenderer m_buyThis;
    enum Step { NONE = -1, TAP_HERE, BUY_THIS }
    private Step m_step = Step.NONE;
    private BigNumber m_priceBall1;
    private ItemEntry m_itemBall1Entry;
    /// <summary>
    /// Looks the scene instance up lazily and caches it; stays null if none exists.
    /// </summary>
    public static TutorialController Instance {
        get {
            if (s_instance == null) {
                s_instance = FindObjectOfType<TutorialController>();
            }
            return s_instance;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void ShowTutorialBeginner(Vector2 handPos, BigNumber priceBall1, ItemEntry itemBall1Entry) {
        // Moves the marker 20 right and 70 down from the given point, in local units.
        handPos.y -= 70;
        handPos.x += 20;
        m_tapHere.transform.localPosition = handPos;
        m_priceBall1 = priceBall1;
        m_itemBall1Entry = itemBall1Entry;
        gameObject.SetActive(true);
        m_tapHere.gameObject.SetActive(true);
        m_buyThis.gameObject.SetActive(false);
        m_step = Step.TAP_HERE;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_step == Step.TAP_HERE) {
            // Frame count divided by 10 toggles the sprite every 10 frames, e.g. frames 0–9 shown,
            // 10–19 hidden.
            m_tapHere.enabled = (Time.frameCount / 10) % 2 == 0;
            if (Gameplay.Instance.GetBallLevel(1) >= 0 && Gameplay.Instance.playerGold >= m_priceBall1) {
                m_step = Step.BUY_THIS;
                m_tapHere.gameObject.SetActive(false);
                m_buyThis.gameObject.SetActive(true);
                m_buyThis.transform.position = m_itemBall1Entry.itemBuyButton.transform.position;
            }
        }
        else if (m_step == Step.BUY_THIS) {
            // The marker hides while the ball tab is inactive, but the stage stays BUY_THIS.
            m_buyThis.gameObject.SetActive(Gameplay.Instance.IsActiveBallTab());
            if (Gameplay.Instance.GetBallLevel(1) > 0) {
                m_buyThis.gameObject.SetActive(false);
                m_step = Step.NONE;
            } else {
                m_buyThis.enabled = (Time.frameCount / 10) % 2 == 0;
                Vector3 pos = m_itemBall1Entry.itemBuyButton.transform.position;
                pos.y += 30;
                pos.x += 10;
                m_buyThis.transform.position = pos;
            }
        }
    }
}
