/*
 * Animates a TextMeshPro label on the same GameObject counting up from a start value to start plus
 * a bonus in equal steps, then raises onCountDone. StartValueCount arms the state that Update
 * advances each frame.
 */
using UnityEngine;
using TMPro;
using BigNumbers;
public class TextTickCount : MonoBehaviour
{
    BigNumber m_currentValue;
    BigNumber m_stepValue;
    BigNumber m_targetValue;
    public float delayAnim;
    int minMoneyStep;
    int maxMoneyStep;
    public delegate void OnCountDone();
    public event OnCountDone onCountDone;
    float elapsedTime;
    int currentScore = 0;
    bool isCount = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void Awake()
    {
       
    }

    private void OnEnable()
    {
    }
    // Update is called once per frame
    void Update()
    {
        if(isCount)
        {
            elapsedTime += Time.deltaTime;
            // elapsedTime is never reset, so once delayAnim has passed a step is added on every
            // frame.
            if(elapsedTime> delayAnim)
            {
                m_currentValue += m_stepValue;
                if(m_currentValue > m_targetValue)
                {
                    isCount = false;
                    m_currentValue = m_targetValue;
                    onCountDone();
                } 
                gameObject.GetComponent<TextMeshProUGUI>().text = m_currentValue.ToString();
            }
        }
    }

    public void StartValueCount(BigNumber currentValue, BigNumber bonus, int numberOfStep)
    {
        m_currentValue = currentValue;
        // Example: current 100, bonus 50 and 5 steps give a step of 10 and a target of 150.
        m_stepValue = bonus / numberOfStep;
        isCount = true;
        elapsedTime = 0;
        m_targetValue = currentValue + bonus;
    }
}
