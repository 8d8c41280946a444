/*
 * Runs an idle shape-breaking game. Start loads sprites and two CSV sheets, restores the JSON
 * profile from PlayerPrefs or resets it, rebuilds the level's shapes and throws one ball per owned
 * ball type. Update applies pending ad rewards, writes the profile when it is dirty, blocks play
 * while an offline payout is pending, advances the level once every shape is inactive, and counts
 * down steering and booster timers. Ad callbacks only set showAdsDone, and Update consumes it on
 * the next frame. Gold, ball levels, shapes and boosters live here and are exposed to other
 * components through the Instance singleton.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class Gameplay : MonoBehaviour
{
    /// <summary>
    /// Cached singleton; Instance fills it lazily with FindObjectOfType while it is null.
    /// </summary>
    private static Gameplay s_instance;
    /// <summary>
    /// Thrown balls keyed by ball id. Dictionary.Add rejects a second entry for the same key, so
    /// each id may be thrown only once while it stays in here.
    /// </summary>
    private Dictionary<int, BallController> m_activeBalls = new Dictionary<int, BallController>();
    private List<CustomShape> m_activeShapes = new List<CustomShape>();
    /// <summary>
    /// Both booster arrays are indexed by (int)BoosterType. A cooldown keeps counting down while it
    /// is at or above zero, so it ends slightly negative, and a reset writes -1. A duration above
    /// zero means the booster is active.
    /// </summary>
    private float[] m_boosterCooldowns = new float[(int)BoosterType.Count];
    private float[] m_boosterDurations = new float[(int)BoosterType.Count];
    /// <summary>
    /// Level per ball id, with one entry per sheet data row. Index 0 is the tap damage level and
    /// never becomes a thrown ball; ids from 1 up are balls. Ball id n reads sheet row n + 1.
    /// </summary>
    private List<int> m_ownBalls = new List<int>();
    [SerializeField] private Canvas m_mainCanvas;
    [SerializeField] private RectTransform m_mapHolder;
    [SerializeField] private GameObjectPool[] m_multiShapePools;
    [SerializeField] private GameObjectPool m_activeBallPools;
    [SerializeField] private ResumeController m_resumeController;
    [SerializeField] private ItemController m_itemController;
    [SerializeField] private FloatBoosting m_floatBoosting;
    private int m_level;
    [SerializeField] private TextMeshProUGUI m_levelText;
    /// <summary>
    /// m_exp is the HP already removed from this level's shapes and m_requireExp is their total
    /// full HP; the ratio of the two drives m_expFill.
    /// </summary>
    private BigNumbers.BigNumber m_exp;
    private BigNumbers.BigNumber m_requireExp;
    [SerializeField] private Image m_expFill;

    [SerializeField] private GameObject m_ratingPopup;
    [SerializeField] private GameObject m_loadingPanel;

    public AdsManager adManager;
    private BigNumbers.BigNumber m_playerGold;
    [SerializeField] private TextMeshProUGUI m_playerGoldText;
    public static Gameplay Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<Gameplay>();
            }

            return s_instance;
        }
    }
    public BigNumbers.BigNumber playerGold { get { return m_playerGold; } }
    [SerializeField] string cardAtlas;
    [SerializeField] string alienAtlas;
    [SerializeField] private GameObject newCardPanel;
    [SerializeField] private GameObject moneyGun;
    [SerializeField] private RevenueGun bonusGun;
    [SerializeField] private TextMeshProUGUI bonusText;
    [SerializeField] private GameObject highLightRevenuePanel;

    Sprite[] cardSprite;
    public Sprite[] CardSprite { get => cardSprite; set => cardSprite = value; }
    public float[] boosterCooldowns { get { return m_boosterCooldowns; } }

    public float[] boosterDurations { get { return m_boosterDurations; } }
    public bool IsActiveBooster(BoosterType type) { return m_boosterDurations[(int)type] > 0f; }
    [SerializeField] private BoosterEntry[] boostEntry;
    public int GetBallLevel(int ballId) { return m_ownBalls[ballId]; }
    Sprite[] alienSprites;

    /// <summary>
    /// Applied when Update and ShowRevenueGun compute the payout. LoadProfile's first estimate
    /// leaves it out, and Update recomputes the value before the resume panel shows it.
    /// </summary>
    private float m_offlineEarnFactor = 0.01f;
    private CSVSheet m_ballSheet = new CSVSheet();
    private CSVSheet m_shapeSheet = new CSVSheet();

    /// <summary>
    /// Grid positions indexed by gridIdx. SetLevel uses indices 0 to 24 and puts a lone shape at
    /// 12.
    /// </summary>
    private List<Vector2> m_startLocations = new List<Vector2>();
    public Vector2 GetStartLocation(int gridIdx) { return m_startLocations[gridIdx]; }

    private BigNumbers.BigNumber m_baseDamage;
    private BigNumbers.BigNumber m_clickDamage;
    private float m_clickRewardFactor;

    private BigNumbers.BigNumber m_offlineEarned = 0;
    private BigNumbers.BigNumber m_totalDamage = 0;

    /// <summary>
    /// Update skips all gameplay until Start has finished.
    /// </summary>
    private bool m_initialized = false;
    /// <summary>
    /// Set by CollectOffine and cleared by ShowRevenueGun; while set, regaining focus does not
    /// recompute offline time.
    /// </summary>
    bool waitForCollectGold = false;
    /// <summary>
    /// Doubles the payout in StartCountOfflineRevenue, then resets.
    /// </summary>
    bool collectX2Gold=false;
    /// <summary>
    /// Set by the ad callbacks (or directly for the interstitial path) and consumed once by Update.
    /// </summary>
    bool showAdsDone = false;
    /// <summary>
    /// Set when the rating popup replaces buying ball 4. Returning to the app grants the ball while
    /// this is set.
    /// </summary>
    bool waitForRating = false;
    /// <summary>
    /// BoosterType.Count means no booster is waiting for an ad.
    /// </summary>
    BoosterType waitForBoostType = BoosterType.Count;
    private bool isPaused;
    DateTime lastOfflineTime;
    private void Start()
    {
        m_resumeController.gameObject.SetActive(false);
        // Objects on layer 8 do not collide with each other, and objects on layer 9 do not collide
        // with each other.
        Physics2D.IgnoreLayerCollision(8, 8);
        Physics2D.IgnoreLayerCollision(9, 9);
        adManager = GetComponent<AdsManager>();
        adManager.InitAds();

        adManager.onRewardAds += AdManager_onRewardAds1;
        adManager.onAdsSkipped += AdManager_onAdsSkipped;
        Utils.GetStartPositions(5, 500f, 440f, ref m_startLocations);

        cardSprite = Resources.LoadAll<Sprite>(cardAtlas);

        alienSprites = Resources.LoadAll<Sprite>(alienAtlas);
        m_ballSheet.LoadResource("IdleShape - Balls");

        m_shapeSheet.LoadResource("IdleShape - Shapes");

        // Durations start at zero. LoadProfile or ResetProfile overwrites them next.
        for (int i = 0; i < m_boosterDurations.Length; i++) { m_boosterDurations[i] = 0f; }

        // A fresh profile needs SetLevel to build the shapes. A loaded profile already rebuilt its
        // saved shapes in LoadProfile, so SetLevel is not called there and the saved HP is kept.
        if (!LoadProfile())
        {
            ResetProfile();
            m_itemController.Load(m_ballSheet);
            SetLevel();
        }
        else
        {
            m_itemController.Load(m_ballSheet);
            if (m_level == 1)
            {
                // Needs at least one restored shape, since it reads m_activeShapes[0].
                TutorialController.Instance.ShowTutorialBeginner(m_activeShapes[0].transform.position, m_ballSheet.GetValue(2, "Base Cost"), m_itemController.itemEntries[1]);
            }
        }

        // With no offline payout pending, the saved balls are thrown now. Otherwise
        // StartCountOfflineRevenue throws them after the gold is collected, and
        // hasLoadAndThrowBall stops a second throw.
        if (m_offlineSecs == 0)
        {
            hasLoadAndThrowBall = true;
            for (int i = 1; i < m_ownBalls.Count; ++i)
            {
                if (m_ownBalls[i] > 0) { ThrowBall(i); }
            }
        }

        m_baseDamage = GetFinalBaseDPS(0);

        m_clickRewardFactor = 1f;
        float.TryParse(m_ballSheet.GetValue(1, "Rewards Factor"), out m_clickRewardFactor);
        // Tap damage is the row-1 final DPS times the tap level. For example, DPS 10 at level 3
        // gives 30.
        m_clickDamage = m_baseDamage * m_ownBalls[0];

        // Adding zero only refreshes the exp bar and the gold text. GainGold also marks the
        // profile dirty.
        GainExp(0);
        GainGold(0);
        // Closing the new-card panel throws the ball whose card it showed.
        newCardPanel.GetComponent<NewCardPanel>().onCloseNewPanel += OnThrowBall;
        m_initialized = true;
    }

    /// <summary>
    /// A skipped ad sets the same flag as a completed one, so Update grants the pending booster or
    /// payout either way.
    /// </summary>
    private void AdManager_onAdsSkipped(string type, double amount)
    {
        showAdsDone = true;
        Debug.Log("Show Ad Done");
    }

    private void AdManager_onRewardAds1(string type, double amount)
    {
        showAdsDone = true;
        Debug.Log("Show Ad Done");

    }

    private void AdManager_onRewardAds()
    {
        showAdsDone = true;
        Debug.Log("Show Ad Done");
        
    }
    /// <summary>
    /// Commas are stripped so a cell such as "1,200" converts to a BigNumber. That value is then
    /// scaled by the Damage Factor; with 1.5 it gives 1800.
    /// </summary>
    public BigNumbers.BigNumber GetFinalBaseDPS(int ballId)
    {
        BigNumbers.BigNumber srcDps = m_ballSheet.GetValue(ballId + 1, "Base DPS").Replace(",", string.Empty);
        float df = 1f; float.TryParse(m_ballSheet.GetValue(ballId + 1, "Damage Factor"), out df);
        return srcDps * df;
    }

    /// <summary>
    /// Levels the sheet covers read their own row. Beyond that, the HP of row NumberRow - 2 doubles
    /// once per extra level. With NumberRow 10: level 8 reads row 8; level 9 loops once and gives
    /// row 8 HP × 2; level 10 gives row 8 HP × 4.
    /// </summary>
    public BigNumbers.BigNumber GetHPAtLevel(int level)
    {
        BigNumbers.BigNumber temp = 1;
        if (level + 1 >= m_shapeSheet.NumberRow)
        {
            for (int i = m_shapeSheet.NumberRow; i < level + 2; ++i)
            { temp *= 2; }
            level = m_shapeSheet.NumberRow - 2;
        }
        BigNumbers.BigNumber hp = m_shapeSheet.GetValue(level, "Monster Hit Points").Replace(",", string.Empty);
        if (temp > 1) { hp *= temp; }
        return hp;
    }

    /// <summary>
    /// Past the last row, the layout cycles through rows 2 to NumberRow - 1. With NumberRow 10:
    /// level 10 gives row 2, level 11 gives row 3, level 17 gives row 9, and level 18 gives row 2
    /// again.
    /// </summary>
    private int GetShapeRowAtLevel(int level)
    {
        int r = level;
        if (level >= m_shapeSheet.NumberRow)
        {
            r = 2 + (level - 2) % (m_shapeSheet.NumberRow - 2);
        }
        return r;
    }

    /// <summary>
    /// Builds the current level. Each of the five shape-type columns gives a count, and shapeTable
    /// gets one type index per shape; counts 2,0,1,0,0 give [0,0,2]. Every shape gets the same full
    /// HP from GetHPAtLevel. The old shapes are returned to their pools, and exp restarts at zero.
    /// </summary>
    private void SetLevel()
    {
        m_levelText.text = string.Format("Lvl {0}", m_level);
        int shapeRow = GetShapeRowAtLevel(m_level);

        List<int> shapeTable = new List<int>();
        int numberShape = 0;

        int numShapes = 0;
        for (int i = 0; i < 5; ++i)
        {
            numShapes = 0; int.TryParse(m_shapeSheet.GetValue(shapeRow, GameDefines.SHAPE_HEADERS[i]), out numShapes);
            for (int j = 0; j < numShapes; ++j)
            {
                shapeTable.Add(i);
                ++numberShape;
            }
        }

        // An empty row still yields one shape of type 4, so the level can be passed.
        if (numberShape == 0)
        {
            numberShape = 1;
            shapeTable.Add(4);
        }

        BigNumbers.BigNumber hp = GetHPAtLevel(m_level);
        for (int j = 0; j < m_multiShapePools.Length; ++j) { m_multiShapePools[j].ClearAll(); }
        m_activeShapes.Clear();
        m_exp = 0;
        m_requireExp = 0;

        // Fifty random swaps shuffle the 25 grid slots. Shape i takes slot idxArr[i], so a row may
        // list at most 25 shapes.
        int[] idxArr = new int[25];
        for (int i = 0; i < idxArr.Length; ++i) { idxArr[i] = i; }
        for (int r = 0; r < idxArr.Length * 2; ++r)
        {
            int t1 = UnityEngine.Random.Range(0, idxArr.Length);
            int t2 = UnityEngine.Random.Range(0, idxArr.Length);
            int temp = idxArr[t1];
            idxArr[t1] = idxArr[t2];
            idxArr[t2] = temp;
        }
        for (int i = 0; i < shapeTable.Count; ++i)
        {
            int shapeType = shapeTable[i];
            CustomShape s = m_multiShapePools[shapeType].New<CustomShape>();
            s.gameObject.name = string.Format("CustomShape_{0}", i);
            int sides = GameDefines.SHAPE_SIDES[shapeType];
            int gridIdx = idxArr[i];
            // A lone shape always sits in the centre slot.
            if (numberShape == 1) { gridIdx = 12; }
            int rotation = UnityEngine.Random.Range(0, 360);
            s.SetInfo(hp, hp, sides, gridIdx, rotation);
            // Level 1 and every fifth level are boss levels.
            if (m_level % 5 == 0 || m_level == 1)
            {
                s.IsBoss = true;
            }
            // Random.value is in 0..1, so the animation speed ends up between 0 and 0.1.
            s.GetComponent<Animator>().speed = UnityEngine.Random.value / 10f;
            // The required exp is the sum of every shape's full HP.
            m_requireExp += hp;
            m_activeShapes.Add(s);
            s.transform.localScale = Vector3.one * (numberShape == 1 ? 1.5f : 0.8f);
        }
        GainExp(0);
        // This call only marks the profile dirty; the next Update writes it.
        SaveProfile();

        if (m_level == 1)
        {
            TutorialController.Instance.ShowTutorialBeginner(m_activeShapes[0].transform.position, m_ballSheet.GetValue(2, "Base Cost"), m_itemController.itemEntries[1]);
        }
    }

    /// <summary>
    /// Percent's result is divided by 100 for the 0 to 1 fillAmount.
    /// </summary>
    public void GainExp(BigNumbers.BigNumber exp)
    {
        m_exp += exp;
        float d = BigNumbers.BigNumber.Percent(m_exp, m_requireExp);
        m_expFill.fillAmount = d / 100f;
    }

    public void GainGold(BigNumbers.BigNumber v)
    {
        m_playerGold += v;
        m_playerGoldText.text = m_playerGold.ToString();
        SaveProfile();
    }

    /// <summary>
    /// When gold is short, gold stays unchanged and false is returned. This does not mark the
    /// profile dirty; OnBuyBall saves after a successful buy.
    /// </summary>
    public bool UseGold(BigNumbers.BigNumber v)
    {
        if (m_playerGold < v) { return false; }
        m_playerGold -= v;
        m_playerGoldText.text = m_playerGold.ToString();
        return true;
    }

    /// <summary>
    /// Seconds left during which balls are steered toward m_steerPos. Update counts it down.
    /// </summary>
    private float m_steerTime;
    private Vector2 m_steerPos;

    /// <summary>
    /// Taps do nothing while the resume panel is pending. Otherwise a tap must land within 250 by
    /// 220 of the map holder's centre. It starts 1.5 s of steering toward that point, and a shape
    /// under the ray takes tap damage (×10 under Tapx10).
    /// </summary>
    public void OnPointerDownDelegate(Vector2 mousePos)
    {
        if (m_offlineSecs >= minOfflineTime) { return; }
        Vector2 localPos = MouseToCanvasPos(mousePos);
        Vector2 clickPos = localPos - new Vector2(m_mapHolder.localPosition.x, m_mapHolder.localPosition.y);

        if (Mathf.Abs(clickPos.x) >= 250f || Mathf.Abs(clickPos.y) >= 220f) { return; }

        SpecialEffectsScript.MakeExplosion(new Vector3(localPos.x, localPos.y, 0f));

        m_steerTime = 1.5f;
        m_steerPos = clickPos;
        
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit2D rayHit = Physics2D.Raycast(ray.origin, ray.direction);
        if (rayHit.collider != null && rayHit.collider.transform.parent != null)
        {
            CustomShape shape = rayHit.collider.transform.parent.gameObject.GetComponent<CustomShape>();
            if (shape != null)
            {
                shape.Hit(m_clickDamage * (IsActiveBooster(BoosterType.Tapx10) ? 10 : 1), m_clickRewardFactor);
            }
        }        
    }
    /// <summary>
    /// Frames counted while the loading panel is visible.
    /// </summary>
    private int iFrameCounting = 0;

    public Vector2 MouseToCanvasPos(Vector2 mousePos)
    {
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_mainCanvas.transform as RectTransform, mousePos, m_mainCanvas.worldCamera, out localPos);
        return localPos;
    }

    /// <summary>
    /// Id 0 is tap damage, and a white colour from Utils means no ball, so both return without
    /// spawning. The ball starts at a random x in -200..199, y -200, moving at 500 in a random
    /// upward direction from 0 to 180 degrees. Its damage is the final DPS times its level; for
    /// example, DPS 50 with factor 2 at level 3 gives 300.
    /// </summary>
    private void ThrowBall(int ballId)
    {
        Color ballColor = Utils.GetColorFromType(ballId);
        if (ballId == 0 || ballColor == Color.white) { return; }
        BallController ball = m_activeBallPools.New<BallController>();
        ball.rectTransform.anchoredPosition = new Vector2(UnityEngine.Random.Range(-200, 200), -200);
        Angle angle = Angle.FromDeg(UnityEngine.Random.Range(0, 180));
        Vector2 vel = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * 500f;
        ball.rigidbody2D.velocity = vel;
        m_activeBalls.Add(ballId, ball);
        // A sheet colour that parses as HTML overrides the Utils colour for the trail.
        if (ColorUtility.TryParseHtmlString(m_ballSheet.GetValue(ballId + 1, "Sprite(s)"), out Color sheetColor)) { ballColor = sheetColor; }
        
        // Ball ids start at 1, so alien sprite index is id - 1.
        ball.image.sprite = alienSprites[ballId-1];
        RectTransform alienSprite = ball.image.transform.GetComponent<RectTransform>();
        alienSprite.sizeDelta = new Vector2(alienSprites[ballId - 1].rect.width, alienSprites[ballId - 1].rect.height);

        ball.trailRenderer.startColor = ballColor;
        // The trail fades from full colour to 0.6 alpha.
        ballColor.a = 0.6f;
        ball.trailRenderer.endColor = ballColor;
        ball.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        BigNumbers.BigNumber dps = GetFinalBaseDPS(ballId); float rewardFactor = 1f; float.TryParse(m_ballSheet.GetValue(ballId + 1, "Rewards Factor"), out rewardFactor);
        float len = 0.2f; float.TryParse(m_ballSheet.GetValue(ballId + 1, "Length"), out len);
        dps *= m_ownBalls[ballId];
        ball.SetInfo(len, dps, rewardFactor);
    }

    /// <summary>
    /// Gold is taken first. An owned ball goes up one level; an unowned one becomes level 1, and
    /// closing its card throws it. Id 0 raises tap damage to final DPS × level. Ball 4 is not sold:
    /// its price is refunded and the rating popup opens, and false is returned. UpdateTotalDamage
    /// then refreshes the offline earning rate.
    /// </summary>
    public bool OnBuyBall(int ballId, BigNumbers.BigNumber price)
    {
        if (!UseGold(price)) { return false; }
       
        if (ballId > 0)
        {
            BallController ball = null;
            if (m_ownBalls[ballId] > 0)
            {
                // An owned ball not thrown yet (its card open or the offline reward pending) gets
                // the new level when it is thrown.
                m_activeBalls.TryGetValue(ballId, out ball);
                ++m_ownBalls[ballId];
                BigNumbers.BigNumber dps = GetFinalBaseDPS(ballId); float rewardFactor = 1f; float.TryParse(m_ballSheet.GetValue(ballId + 1, "Rewards Factor"), out rewardFactor);
                float len = 0.2f; float.TryParse(m_ballSheet.GetValue(ballId + 1, "Length"), out len);
                dps *= m_ownBalls[ballId];
                if (ball != null) { ball.SetInfo(len, dps, rewardFactor); }
                
                
            }
            else
            {
                if (ballId == 4)
                {
                    // Refunds the price already taken by UseGold.
                    GainGold(price);

                    m_ratingPopup.SetActive(true);
                    waitForRating = true;
                    return false;
                }
                m_ownBalls[ballId] = 1;
                newCardPanel.GetComponent<NewCardPanel>().SetCardId(ballId);
                newCardPanel.SetActive(true);
            }
        }
        else
        {
            ++m_ownBalls[ballId];
            BigNumbers.BigNumber dps = GetFinalBaseDPS(ballId);
            dps *= m_ownBalls[ballId];
            m_clickDamage = dps;
        }
        UpdateTotalDamage();

        SaveProfile();
        return true;
    }
    void OnThrowBall(int ballId)
    {
        ThrowBall(ballId);
    }
    /// <summary>
    /// Plays the level-up animation only on a ball that has been thrown.
    /// </summary>
    public void FocusAlienLevelUp(int ballId)
    {
        if (m_activeBalls.ContainsKey(ballId))
        {
            m_activeBalls[ballId].GetComponent<Animator>().SetTrigger("LevelUp");
        }
    }
    /// <summary>
    /// Starts the offline payout. Under 30 offline seconds, 10 to 30 coins fly; otherwise 70 to
    /// 100. The amount is computed before m_offlineSecs is zeroed; zeroing it lets Update resume
    /// taps and level progress. The sounds play at 2 s and 4 s, and the gold is paid at 6 s.
    /// </summary>
    void ShowRevenueGun()
    {
        highLightRevenuePanel.SetActive(true);
        if (m_offlineSecs < 30)
        {
            bonusGun.minCoinAtOnce = 10;
            bonusGun.maxCoinAtOnce = 30;
        }    
        else
        {
            bonusGun.minCoinAtOnce = 70;
            bonusGun.maxCoinAtOnce = 100;
        }    
        // Example: total damage 100 over 600 s with factor 0.01 gives 600 gold, or 1200 when
        // doubled.
        m_offlineEarned = m_totalDamage * m_offlineSecs * m_offlineEarnFactor;
        m_resumeController.gameObject.SetActive(false);
        m_offlineSecs = 0;
        waitForCollectGold = false;
        moneyGun.SetActive(true);
        

        StartCoroutine(PlayMoneyDrop(2f));
        StartCoroutine(PlayMoneyIn(4f));
        StartCoroutine(StartCountOfflineRevenue(6f));



    }

    IEnumerator PlayMoneyDrop(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        
        SoundManager.Instance.PlayMoneyDrop();
    }

    IEnumerator PlayMoneyIn(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        
        SoundManager.Instance.PlayMoneyIn();
    }

    /// <summary>
    /// Pays the stored amount once, doubled if requested. It then throws the balls that Start held
    /// back because a payout was pending.
    /// </summary>
    IEnumerator StartCountOfflineRevenue(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        SoundManager.Instance.PlayMoneyIn();
        if (collectX2Gold)
        {
            bonusText.text = "+ " + (m_offlineEarned * 2).ToString();
            GainGold(m_offlineEarned * 2);
            collectX2Gold = false;

        }
        else
        {
            bonusText.text = "+ " + m_offlineEarned.ToString();
            GainGold(m_offlineEarned);
        }

        bonusText.gameObject.SetActive(true);
        m_playerGoldText.gameObject.GetComponent<Animator>().SetTrigger("BonusGold");

        highLightRevenuePanel.SetActive(false);

        if (!hasLoadAndThrowBall)
        {
            for (int i = 1; i < m_ownBalls.Count; ++i)
            {
                if (m_ownBalls[i] > 0) { ThrowBall(i); }
            }
            hasLoadAndThrowBall = true;
        }

    }

    /// <summary>
    /// Unchanged while steering is off or the ball sits on the tap point. After Normalize, a
    /// difference below 0.45π or above 1.55π is near the current heading. In that case the unit
    /// direction to the tap point is returned, not a velocity with the old speed. A larger turn
    /// keeps the velocity.
    /// </summary>
    public Vector2 SteerToShape(Vector2 pos, Vector2 vel)
    {
        if (m_steerTime <= 0f) { return vel; }

        Angle heading = Mathf.Atan2(vel.y, vel.x);
        Vector2 dir = m_steerPos - pos;
        float magnitude = dir.magnitude;
        float epsilon = 0.00001f;
        if (magnitude <= epsilon) { return vel; }
        Angle turn = Mathf.Atan2(dir.y, dir.x);
        Angle dif = turn - heading;
        dif.Normalize();
        if (dif < Mathf.PI * 0.45f || dif > Mathf.PI * 1.55f)
        {
            return dir / magnitude;
        }
        return vel;
    }
    /// <summary>
    /// True once the profile's balls have been thrown, so they are not thrown again.
    /// </summary>
    bool hasLoadAndThrowBall = false;
    private int m_offlineSecs;
    /// <summary>
    /// Offline seconds at or above this block play until the payout is collected.
    /// </summary>
    int minOfflineTime = 180;

    private void Update()
    {
        // The loading panel hides after more than 180 frames or once a reward video is ready.
        if (m_loadingPanel.activeSelf) iFrameCounting++;
        if(m_loadingPanel.activeSelf)
            if(iFrameCounting > 180 || Instance.adManager.IsRewardsVideoReady())
        {
            m_loadingPanel.SetActive(false);
            iFrameCounting = 0;
        }
        // This runs before the m_initialized check, so an ad result is handled even before Start
        // finishes.
        if (showAdsDone)
        {
            if (waitForBoostType!= BoosterType.Count)
            {
                boostEntry[(int)waitForBoostType].ShotLightningBeam();
                // Durations add up, so a repeated booster extends the active time; the cooldown
                // restarts.
                m_boosterDurations[(int)waitForBoostType] += GameDefines.BOOSTER_DURATIONS[(int)waitForBoostType];
                m_boosterCooldowns[(int)waitForBoostType] = GameDefines.BOOSTER_COOLDOWNS[(int)waitForBoostType];
                SaveProfile();
                waitForBoostType = BoosterType.Count;
                m_offlineSecs = 0;
            }
            if (waitForCollectGold)
            {
                ShowRevenueGun();
            }
            showAdsDone = false;
        }
        if (!m_initialized) { return; }

        // Writes the profile only if something marked it dirty since the last write.
        SaveProfile(true);
        if (Input.GetMouseButtonDown(0))
        {
            OnPointerDownDelegate(Input.mousePosition);
        }

        // Offline time at or above the threshold freezes play. The resume panel shows the estimate
        // until CollectOffine and ShowRevenueGun clear m_offlineSecs.
        if (m_offlineSecs >= minOfflineTime)
        {
            m_offlineEarned = m_totalDamage * m_offlineSecs * m_offlineEarnFactor;
            if (!m_resumeController.gameObject.activeSelf)
            {
                m_resumeController.Show(m_offlineEarned.ToString());
            }
            return;
        }

        // The level is passed once every shape is inactive. SetLevel then builds the next level in
        // the same frame.
        bool passLevel = true;
        for (int i = 0; i < m_activeShapes.Count; ++i)
        {
            if (m_activeShapes[i].gameObject.activeSelf) { passLevel = false; break; }
        }

        if (passLevel)
        {
            ++m_level;
            SetLevel();
        }

        if (m_steerTime >= 0f)
        {
            m_steerTime -= Time.deltaTime;
        }
        // Durations clamp at zero. Cooldowns stop once below zero.
        for (int i = 0; i < (int)BoosterType.Count; ++i)
        {
            if (m_boosterDurations[i] > 0f)
            {
                m_boosterDurations[i] -= Time.deltaTime;
                if (m_boosterDurations[i] < 0f)
                {
                    m_boosterDurations[i] = 0f;
                }
            }
            if (m_boosterCooldowns[i] >= 0f)
            {
                m_boosterCooldowns[i] -= Time.deltaTime;
            }
        }
    }
    /// <summary>
    /// Starts a new profile at level 1 with no gold and every ball at level 0. The tap level is 1
    /// so clicks deal damage, and every booster is ready (cooldown -1).
    /// </summary>
    private void ResetProfile()
    {
        m_playerGold = 0;
        m_level = 1;
        m_offlineSecs = 0;
        m_ownBalls.Clear();
        for (int i = 1; i < m_ballSheet.NumberRow; ++i) { m_ownBalls.Add(0); }

        for (int i = 0; i < m_boosterDurations.Length; ++i)
        {
            m_boosterDurations[i] = 0f;
            m_boosterCooldowns[i] = -1f;
        }

        m_ownBalls[0] = 1;
    }
    /// <summary>
    /// Returns false when the saved profile is empty or lacks any of the three required arrays, and
    /// Start then resets. Ball levels are copied only if the saved list fits the sheet; rows added
    /// since stay 0. A longer list is dropped, leaving only tap level 1. Booster arrays must match
    /// the booster count exactly, or they reset.
    /// </summary>
    public bool LoadProfile()
    {
        bool found = true;

        string profile = PlayerPrefs.GetString("Profile", string.Empty);
        if (string.IsNullOrEmpty(profile)) { return false; }

        JObject json = JObject.Parse(profile);
        if (json == null) { return false; }

        JArray ownBalls = json["OwnBalls"] as JArray;
        JArray boosterCooldowns = json["BoosterCooldowns"] as JArray;
        JArray boosterDurations = json["BoosterDurations"] as JArray;
        JArray activeShapes = json["ActiveShapes"] as JArray;
        if (ownBalls == null || boosterCooldowns == null || boosterDurations == null)
        {
            return false;
        }
        m_playerGold = JsonHelper.GetString(json, "PlayerGold", "0");
        m_level = JsonHelper.GetInt(json, "Level", 1);

        m_levelText.text = string.Format("Lvl {0}", m_level);

        m_ownBalls.Clear();
        for (int i = 1; i < m_ballSheet.NumberRow; ++i) m_ownBalls.Add(0);
        if (ownBalls.Count() <= m_ballSheet.NumberRow - 1)
        {
            for (int i = 0; i < ownBalls.Count(); ++i)
                m_ownBalls[i] = (int)ownBalls[i];
        }
        else
        {
            m_ownBalls[0] = 1;
        }

        if (boosterCooldowns.Count() == m_boosterDurations.Length)
        {
            for (int i = 0; i < m_boosterCooldowns.Length; ++i)
                m_boosterCooldowns[i] = (float)boosterCooldowns[i];
        }
        else
        {
            for (int i = 0; i < m_boosterCooldowns.Length; ++i)
                m_boosterCooldowns[i] = -1f;
        }

        if (boosterDurations.Count() == m_boosterDurations.Length)
        {
            for (int i = 0; i < m_boosterDurations.Length; ++i)
                m_boosterDurations[i] = (float)boosterDurations[i];
        }
        else
        {
            for (int i = 0; i < m_boosterDurations.Length; ++i)
                m_boosterDurations[i] = 0f;
        }

        BigNumbers.BigNumber hp = GetHPAtLevel(m_level);
        m_requireExp = 0;
        BigNumbers.BigNumber hpLost = 0;
        for (int i = 0; i < activeShapes.Count(); ++i)
        {
            JObject data = activeShapes[i] as JObject;
            int sides = JsonHelper.GetInt(data, "sides", -1);
            int gridIdx = JsonHelper.GetInt(data, "gridIdx", 0);
            int rotation = JsonHelper.GetInt(data, "rotation", 0);
            BigNumbers.BigNumber currentHp = JsonHelper.GetString(data, "hp", "0");

            // The shape type is recovered from the saved side count. A count that matches no type
            // is logged and the shape is skipped.
            int shapeType = -1;
            for (int t = 0; t < 5; ++t)
            {
                if (GameDefines.SHAPE_SIDES[t] == sides)
                {
                    shapeType = t;
                    break;
                }
            }

            if (shapeType == -1)
            {
                Debug.LogErrorFormat("No shape with {0} sides", sides);
                continue;
            }

            CustomShape s = m_multiShapePools[shapeType].New<CustomShape>();
            s.gameObject.name = string.Format("CustomShape_{0}", i);
            if (sides == -1) { gridIdx = 12; }
            s.GetComponent<Animator>().speed = UnityEngine.Random.value / 10f;
            s.SetInfo(currentHp, hp, sides, gridIdx, rotation);
            hpLost += currentHp;
            m_requireExp += hp;
            m_activeShapes.Add(s);
            s.transform.localScale = Vector3.one * (activeShapes.Count() == 1 ? 1.5f : 0.8f);
        }

        // Exp is the HP already removed. Example: full HP 100 for three shapes with current HP
        // 100, 40 and 0 gives require 300, lost 140 and exp 160.
        m_exp = m_requireExp - hpLost;

        DateTime now = System.DateTime.UtcNow;
        DateTime saved = now;

        DateTime.TryParse(JsonHelper.GetString(json, "LastTime", string.Empty), out saved);
        TimeSpan ts = now.Subtract(saved);
        m_offlineSecs = (int)ts.TotalSeconds;
        m_offlineEarned = 0;
        UpdateTotalDamage();
        // Under one point of ball damage there is nothing to earn. Absences shorter than the
        // threshold are not paid at all.
        if (m_totalDamage < 1 && m_totalDamage > -1)
        {
            m_offlineSecs = 0;
        }
        else if (m_offlineSecs >= minOfflineTime)
        {
            m_offlineEarned = m_totalDamage * m_offlineSecs ;
        }
        else {
            m_offlineSecs = 0;
            
        }

        return found;
    }

    /// <summary>
    /// Sums, over the thrown ball ids (id 0 excluded), final DPS × level × Rewards Factor. Example:
    /// DPS 10 at level 2 with factor 1.5 adds 30.
    /// </summary>
    private void UpdateTotalDamage()
    {
        m_totalDamage = 0;
        for (int i = 1; i < m_ownBalls.Count; ++i)
        {
            BigNumbers.BigNumber numberBall = GetFinalBaseDPS(i);
            float factor = 1f;
            float.TryParse(m_ballSheet.GetValue(i + 1, "Rewards Factor"), out factor);
            numberBall *= (m_ownBalls[i] * factor);
            m_totalDamage += numberBall;
        }
    }

    /// <summary>
    /// Below one total damage, 0 is returned instead of a percentage.
    /// </summary>
    public float DamagePercent(BigNumbers.BigNumber damage)
    {
        if (m_totalDamage<1)
        {
            return 0;
        }
        return BigNumbers.BigNumber.Percent(damage, m_totalDamage);
    }

    /// <summary>
    /// Set by plain SaveProfile calls; the forced call in Update writes and clears it.
    /// </summary>
    private bool m_bHasChanged = false;
    /// <summary>
    /// Without bForce this only marks the profile dirty. With bForce it writes only if dirty. Gold
    /// is stored with ToExpString and read back through the string conversion in LoadProfile.
    /// LastTime is stored as UTC text and later read by DateTime.TryParse.
    /// </summary>
    public void SaveProfile(bool bForce = false) {
        if (bForce)
        {
            if (!m_bHasChanged) return;
            m_bHasChanged = false;
        }
        else
        {
            m_bHasChanged = true;
            return;
        }
        
        JObject json = new JObject();
        json.Add(new JProperty("PlayerGold", m_playerGold.ToExpString()));

        json.Add(new JProperty("Level", m_level));
        
        JArray ownBalls = new JArray();
        for (int i = 0; i < m_ownBalls.Count; ++i)
        {
            ownBalls.Add(m_ownBalls[i]);
        }
        json.Add(new JProperty("OwnBalls", ownBalls));

        JArray activeShapes = new JArray();
        for (int i = 0; i < m_activeShapes.Count; ++i)
        {
            JObject info = m_activeShapes[i].ToJson();
            activeShapes.Add(info);
        }
        json.Add(new JProperty("ActiveShapes", activeShapes));

        JArray boosterCooldowns = new JArray();
        for (int i = 0; i < m_boosterCooldowns.Length; ++i)
        {
            boosterCooldowns.Add(m_boosterCooldowns[i]);
        }
        json.Add(new JProperty("BoosterCooldowns", boosterCooldowns));
        JArray boosterDurations = new JArray();
        for (int i = 0; i < m_boosterDurations.Length; ++i)
        {
            boosterDurations.Add(m_boosterDurations[i]);
        }
        json.Add(new JProperty("BoosterDurations", boosterDurations));
        json.Add(new JProperty("LastTime", DateTime.UtcNow.ToString()));
         
        

        PlayerPrefs.SetString("Profile", json.ToString());
    }
    /// <summary>
    /// Does nothing without a network. Otherwise it stores the booster and shows a reward ad;
    /// Update applies the booster once an ad callback sets showAdsDone.
    /// </summary>
    public void OnActiveBooster(BoosterType type)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) return;

        waitForBoostType = type;
        showAdsDone = false;
        adManager.ShowRewardAds();
    }

    /// <summary>
    /// Rebuilds a fresh game the way Start's new-profile path does. The pools and ball map are
    /// cleared first. No balls are rethrown, since every ball level is back to zero.
    /// </summary>
    public void OnCheatReset()
    {
        ResetProfile();
        m_activeBallPools.ClearAll();
        for (int i = 0; i < m_multiShapePools.Length; ++i)
        {
            m_multiShapePools[i].ClearAll();
        }
        m_activeShapes.Clear();
        m_activeBalls.Clear();
        m_playerGoldText.text = m_playerGold.ToString();
        m_itemController.Load(m_ballSheet);
        m_totalDamage = 0;
        SetLevel();
        m_baseDamage = GetFinalBaseDPS(0);

        m_clickRewardFactor = 1f;
        float.TryParse(m_ballSheet.GetValue(1, "Rewards Factor"), out m_clickRewardFactor);
        m_clickDamage = m_baseDamage * m_ownBalls[0];
        m_playerGoldText.text = m_playerGold.ToString();
        m_resumeController.gameObject.SetActive(false);
    }

    public void OnCheatMultipleGold()
    {
        // Adds current gold plus 100, so gold doubles and gains 100: 50 becomes 200.
        GainGold(m_playerGold + 100);
    }

    /// <summary>
    /// Only cooldowns are made ready; running durations are left as they are.
    /// </summary>
    public void OnCheatResetSkill()
    {
        for (int i = 0; i < m_boosterDurations.Length; ++i)
        {
            m_boosterCooldowns[i] = -1f;
            
        }
    }
    public bool IsActiveBallTab()
    {
        // The ball tab counts as open when its tab button is not interactable.
        return !m_itemController.itemTabButton.interactable;
    }

    /// <summary>
    /// The doubled payout waits for a reward ad callback. The single payout shows an interstitial
    /// and sets showAdsDone itself, so the next Update pays without waiting.
    /// </summary>
    public void CollectOffine(bool bX2)
    {
        waitForCollectGold = true;
        collectX2Gold = bX2;
        showAdsDone = false;
        if (collectX2Gold)
        {
            adManager.ShowRewardAds();
        }
        else
        {
            adManager.ShowIntersialAds();
            showAdsDone = true;
        }    
    }
    
    public void GoToStore()
    {
        Application.OpenURL("market://details?id=com.telsalia.idlealien");
    }
    /// <summary>
    /// Clearing waitForRating means returning to the app grants no ball 4.
    /// </summary>
    public void HideRatePopup()
    {
        m_ratingPopup.SetActive(false);
        waitForRating = false;
    }

    /// <summary>
    /// Losing focus stores the time under its own LastTime key, apart from the profile. On return a
    /// pending rating grants ball 4 at level 1, shown through the card panel so closing it throws
    /// the ball. Otherwise, unless a payout is pending, offline seconds are recomputed, and Update
    /// shows the resume panel if they reach the threshold.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        isPaused = !hasFocus;
        if (isPaused)
        {
            lastOfflineTime = System.DateTime.UtcNow;
            PlayerPrefs.SetString("LastTime", lastOfflineTime.ToString());
            PlayerPrefs.Save();
        }
        else 
        {
            if (waitForRating)
            {
                m_ownBalls[4] = 1;
                UpdateTotalDamage();
                SaveProfile();
                newCardPanel.GetComponent<NewCardPanel>().SetCardId(4);
                newCardPanel.SetActive(true);
                m_itemController.itemEntries[4].UpdateLevelInfo(1);
                waitForRating = false;
                m_ratingPopup.SetActive(false);
            }
            else if (!waitForCollectGold)
            {
                string loadedTimeString = PlayerPrefs.GetString("LastTime", string.Empty);
                if (loadedTimeString == string.Empty) { return; }
                lastOfflineTime = System.DateTime.Parse(loadedTimeString);

                System.DateTime now = System.DateTime.UtcNow;
                TimeSpan deltaOfflineTime = now.Subtract(lastOfflineTime);

                m_offlineSecs = (int)deltaOfflineTime.TotalSeconds;
                // As in LoadProfile, with no ball damage there is nothing to earn offline.
                if (m_totalDamage < 1 && m_totalDamage > -1) { m_offlineSecs = 0; }
            }    
        }
    }
    /// <summary>
    /// Works like OnApplicationFocus, except that a pending rating throws ball 4 straight away
    /// instead of opening the card panel. Whichever callback sees waitForRating first grants the
    /// ball and clears the flag.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        isPaused = pauseStatus;
        if (isPaused)
        {
            lastOfflineTime = System.DateTime.UtcNow;
            PlayerPrefs.SetString("LastTime", lastOfflineTime.ToString());
            PlayerPrefs.Save();
        }
        else
        {
            if (waitForRating)
            {
                m_ownBalls[4] = 1;
                UpdateTotalDamage();
                SaveProfile();
                ThrowBall(4);
                m_itemController.itemEntries[4].UpdateLevelInfo(1);
                waitForRating = false;
                m_ratingPopup.SetActive(false);
            }
            else if (!waitForCollectGold)
            {
                string loadedTimeString = PlayerPrefs.GetString("LastTime", string.Empty);
                if (loadedTimeString == string.Empty) { return; }
                lastOfflineTime = System.DateTime.Parse(loadedTimeString);

                System.DateTime now = System.DateTime.UtcNow;
                TimeSpan deltaOfflineTime = now.Subtract(lastOfflineTime);

                m_offlineSecs = (int)deltaOfflineTime.TotalSeconds;
                // As in LoadProfile, with no ball damage there is nothing to earn offline.
                if (m_totalDamage < 1 && m_totalDamage > -1) { m_offlineSecs = 0; }
            }
        }
        
    }
}
