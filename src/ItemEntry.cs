/*
 * One row of the shop list. SetInfo fills it with data from ItemController.Load, and
 * UpdateLevelInfo redraws level, attack and price whenever the level changes. Attack grows
 * linearly with level, and price grows by 7% per level owned. The buy handler asks Gameplay to buy
 * at the current price and, on success, reruns UpdateLevelInfo, which then plays the level-up
 * effects. Update polls the player's gold every frame to enable the button and choose the card's
 * look.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ItemEntry : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_itemNameText;

    [SerializeField]
    private TextMeshProUGUI m_itemLevelText;

    [SerializeField]
    private TextMeshProUGUI m_itemPriceText;

    [SerializeField]
    private Image m_itemIcon;

    [SerializeField]
    private TextMeshProUGUI m_itemAttackText;

    [SerializeField]
    private TextMeshProUGUI m_itemCurAttackText;

    [SerializeField]
    private Button m_itemBuyButton;

    [SerializeField]
    private Sprite m_itemNotActive;

    [SerializeField]
    private Sprite m_itemActive;

    [SerializeField]
    private Sprite m_itemLockUpgrade;

    [SerializeField]
    private GameObject glintLight;

    [SerializeField]
    private GameObject upgradeIcon;

    [SerializeField]
    private GameObject hilightParticle;

    [SerializeField]
    private ParticleSystem lvlUPFX;


    /// <summary>
    /// The base values come from SetInfo; UpdateLevelInfo recomputes m_curPrice, which both the buy
    /// handler and Update compare against.
    /// </summary>
    private BigNumbers.BigNumber m_baseDPS, m_basePrice, m_curPrice;

    private int index;
    private int currentLevel;
    private JSONObject baseInfo;

    /// <summary>
    /// Set by SetInfo, so that the UpdateLevelInfo call it makes does not play level-up effects.
    /// </summary>
    private bool initInfo = true;
    public Button itemBuyButton => m_itemBuyButton;

    public void SetInfo(int idx, String name, String price, BigNumbers.BigNumber dps, Color color) {
        m_baseDPS = dps;

        m_itemNameText.text = name;
        // The price string becomes a BigNumber by assignment, and it serves as both the base price
        // and the starting current price.
        m_basePrice = m_curPrice = price;
        
        baseInfo = new JSONObject();
        baseInfo.AddField("Name", name);
        baseInfo.AddField("Price", price);
        baseInfo.AddField("Damage", dps.ToString());
        // NextDamage is twice the base DPS, the attack at level 2; ItemController.GetAlienInfo
        // hands this record to NewCardPanel.
        baseInfo.AddField("NextDamage", (m_baseDPS * 2).ToString());

        // Update level info
        index = idx;
        initInfo = true;
        UpdateLevelInfo(Gameplay.Instance.GetBallLevel(idx));

        // Entry 0 uses the controller's tap sprite, resized to the sprite's own pixel size; any
        // other entry n uses CardSprite[n - 1].
        if (idx == 0) {
            m_itemIcon.sprite = ItemController.Instance.TapSprite;
            m_itemIcon.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(m_itemIcon.sprite.rect.width, m_itemIcon.sprite.rect.height);
        }
        else
            m_itemIcon.sprite = Gameplay.Instance.CardSprite[idx - 1];


        upgradeIcon.SetActive(false);


        // Clearing the listeners first stops repeated SetInfo calls from stacking several buy
        // handlers on the button.
        m_itemBuyButton.onClick.RemoveAllListeners();
        m_itemBuyButton.onClick.AddListener(() =>
        {
            if (Gameplay.Instance.OnBuyBall(idx, m_curPrice))
            { 
                int level = Gameplay.Instance.GetBallLevel(idx);
                UpdateLevelInfo(level);
            }
        });
    }

    public JSONObject GetBaseInfo() {
        return baseInfo;
    }

    public void UpdateLevelInfo(int level) {
        currentLevel = level;
        if (level == 0) {
            m_itemLevelText.text = "";
            m_itemCurAttackText.gameObject.SetActive(false);
            GetComponent<Image>().sprite = m_itemNotActive;
        }
        else {
            m_itemLevelText.text = String.Format("Lvl {0}", level);
            var curAtk = m_baseDPS * level;
            m_itemCurAttackText.text = String.Format("Atk: {0}", curAtk.ToString());
            m_itemCurAttackText.gameObject.SetActive(true);
            glintLight.SetActive(false);
        }
        // Example with base DPS 10 and base price 100 at level 2: Atk 20, Next Atk 30, and the
        // price of level 3 is 100 × 1.07² ≈ 114.49. At level 0 the price stays 100.
        var targetLevel = level + 1;
        var nextAtk = m_baseDPS * targetLevel;
        m_itemAttackText.text = String.Format("Next Atk: {0}", nextAtk.ToString());

        m_curPrice = m_basePrice;
        if (targetLevel > 1)
            m_curPrice *= Mathf.Pow(1.07f, targetLevel - 1);

        // Only the label reads FREE for entry 4 before its first purchase; m_curPrice keeps its
        // computed value.
        if (level == 0 && index == 4) {
            m_itemPriceText.text = "FREE";
        }
        else {
            m_itemPriceText.text = String.Format("Cost: ${0}", m_curPrice.ToString());
        }

        if (level > 0) {
            m_itemIcon.GetComponent<Image>().material = null;
        }
        
        // Only a call from SetInfo returns here; every other call is treated as a real level-up
        // and plays effects.
        if (initInfo) {
            initInfo = false;
            return;
        }
        Gameplay.Instance.FocusAlienLevelUp(index);
        lvlUPFX.gameObject.SetActive(true);
        lvlUPFX.Play();
        SoundManager.Instance.PlayLevelUp();
        DamageHintMgr.Instance.AddDamageInfo("Lvl Up", this.transform.position, DamageInfo.DamageType.Crit);
    }

    void Start()
    {
    }

    void Update()
    {
        try
        {
            // Runs every frame, so the button and sprites follow gold changes without any event;
            // an exception is only logged, and the next frame tries again.
            m_itemBuyButton.interactable = Gameplay.Instance.playerGold >= m_curPrice;
            if (m_itemBuyButton.IsInteractable())
            {
                GetComponent<Image>().sprite = m_itemActive;
                // An entry at level 0 gets the first-purchase highlight; an owned entry shows the
                // upgrade icon instead.
                if (currentLevel == 0)
                {
                    hilightParticle.SetActive(true);
                    GetComponent<Animator>().SetTrigger("CanBuy");
                }
                else
                {
                    hilightParticle.SetActive(false);
                    upgradeIcon.SetActive(true);
                    GetComponent<Animator>().SetTrigger("CanUpgrade");
                }
            }
            else
            {
                hilightParticle.SetActive(false);
                upgradeIcon.SetActive(false);
                if (currentLevel == 0)
                {
                    GetComponent<Image>().sprite = m_itemNotActive;
                }
                else
                {
                    GetComponent<Image>().sprite = m_itemLockUpgrade;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
}
