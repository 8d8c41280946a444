/*
 * Drives the shop panel, which has an item tab and a booster tab. Load clones a sample ItemEntry
 * under the holder for each data row of a CSV sheet, then fills each entry from the sheet and from
 * Gameplay. Entry n belongs to sheet row n + 1 because row 0 is the header. Start wires the tab
 * buttons to OnSelectTab, and other scripts reach the controller through Instance and read entry
 * data back with GetAlienInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ItemController : MonoBehaviour
{
    [SerializeField]
    private Button m_itemTabButton;

    [SerializeField]
    private Button m_bootsTabButton;

    [SerializeField]
    private GameObject m_itemPanel;

    [SerializeField]
    private GameObject m_boosterPanel;

    [SerializeField]
    private GameObject m_itemHolder;

    [SerializeField]
    private ItemEntry m_sampleItemEntry;

    [SerializeField]
    private BoosterEntry[] m_boosterEntries;

    private List<ItemEntry> m_itemEntries;

    [SerializeField]
    private Sprite m_tabHili;
    [SerializeField]
    private Sprite m_tabUnli;

    [SerializeField]
    private Sprite tapSprite;

    


	public Button itemTabButton
	{
		get => m_itemTabButton;
	}

	private Color activeButtonColor = new Color();
    private Color deactiveButtonColor = new Color();

    private static ItemController s_instance;
    /// <summary>
    /// Looks the component up in the scene on first use and caches it; while no ItemController
    /// exists it returns null and searches again on the next access.
    /// </summary>
    public static ItemController Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<ItemController>();
            }
            return s_instance;
        }
    }

    public List<ItemEntry> itemEntries => m_itemEntries;

    public Sprite TapSprite
    {
        get => tapSprite;
        set => tapSprite = value;
    }

    void Start() {
        ColorUtility.TryParseHtmlString("#131365FF", out activeButtonColor);
        ColorUtility.TryParseHtmlString("#0C0E18FF", out deactiveButtonColor);

        m_itemTabButton.onClick.AddListener(() => {
            OnSelectTab(0);
        });
        m_bootsTabButton.onClick.AddListener(() => {
            OnSelectTab(1);
        });
    }

    /// <summary>
    /// Safe to call again: entries are created only for rows that have none yet, later calls just
    /// refresh their text and prices in place.
    /// </summary>
    public void Load(CSVSheet ballSheet) {
        // New clones are made only when the list is shorter than the data rows. For example,
        // NumberRow 6 means rows 1–5, so with three entries already built the loop below clones
        // rows 4 and 5.
        if (m_itemEntries == null || m_itemEntries.Count < ballSheet.NumberRow - 1) {
            m_itemEntries = m_itemEntries ?? new List<ItemEntry>();
            for (int row = m_itemEntries.Count + 1; row < ballSheet.NumberRow; row++) {
                var itemEntry = Instantiate(m_sampleItemEntry);
                // Passing false keeps the clone's layout relative to the holder instead of
                // preserving its world placement.
                itemEntry.transform.SetParent(m_itemHolder.transform, false);
                itemEntry.transform.localScale = Vector3.one;
                itemEntry.gameObject.SetActive(true);
                m_itemEntries.Add(itemEntry);
            }
        }

        // Every data row is refilled, including ones whose entries already existed, so a repeat
        // call refreshes them all; Gameplay.Instance must be ready because base DPS comes from it.
        for (int row = 1; row < ballSheet.NumberRow; row++) {
            ItemEntry itemEntry = m_itemEntries[row - 1];
            String name = ballSheet.GetValue(row, "Hero Name");
            Color color = Utils.GetColorFromType(row);
            // The sheet colour replaces the type colour from the line above when it parses.
            if (ColorUtility.TryParseHtmlString(ballSheet.GetValue(row, "Sprite(s)"), out Color sheetColor)) { color = sheetColor; }
            // Thousands separators are stripped so ItemEntry can turn the text into a number, e.g.
            // "1,500" becomes "1500".
            string price = ballSheet.GetValue(row, "Base Cost").Replace(",", String.Empty);
            BigNumbers.BigNumber dps = Gameplay.Instance.GetFinalBaseDPS(row - 1);
            itemEntry.SetInfo(row - 1, name, price, dps, color);
        }

        // Both panels are hidden first, then OnSelectTab(0) reopens the item panel, which also
        // plays the tab sound.
        m_itemPanel.gameObject.SetActive(false);
        m_boosterPanel.gameObject.SetActive(false);

        OnSelectTab(0);
    }

    public JSONObject GetAlienInfo(int alienID) {
        // The id is an entry index (sheet row minus one); Load must have run, and an id outside
        // the list throws.
        var itemEntry = m_itemEntries[alienID];
        var info = itemEntry.GetBaseInfo();
        return info;
    }

    /// <summary>
    /// Tab 0 shows items and any other index shows boosters; the open tab's button gets the
    /// highlight sprite and is made non-interactable so it can't be pressed again.
    /// </summary>
    void OnSelectTab(int tabIdx) {
        SoundManager.Instance.PlaySelectTab();
        if (tabIdx == 0) {
            m_itemPanel.gameObject.SetActive(true);
            m_boosterPanel.gameObject.SetActive(false);

            m_itemTabButton.interactable = false;
            m_bootsTabButton.interactable = true;
            m_itemTabButton.image.sprite = m_tabHili;
            m_bootsTabButton.image.sprite = m_tabUnli;
        }
        else {
            m_itemPanel.gameObject.SetActive(false);
            m_boosterPanel.gameObject.SetActive(true);

            m_itemTabButton.interactable = true;
            m_bootsTabButton.interactable = false;
            m_itemTabButton.image.sprite = m_tabUnli;
            m_bootsTabButton.image.sprite = m_tabHili;
        }
    }

    void Update()
    {
        
    }
}
