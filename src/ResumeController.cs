using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResumeController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_earnedText;

    [SerializeField]
    private Button collectX2;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void Show(string gold)
    {
        this.gameObject.SetActive(true);
        m_earnedText.text = gold;

        // Double collect is offered only while the device reports some network connection.
        collectX2.interactable = (Application.internetReachability != NetworkReachability.NotReachable);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
