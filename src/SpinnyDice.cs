/*
 * Crossfades a die between faces: EnableNumber keeps the previous and new face objects active, and
 * Update advances a 0–1 fade over CROSSFADE_TIME seconds, setting the new face's CanvasGroup alpha
 * to the fade and the old face's to its complement.
 */
using Core.Utils;
using UnityEngine;

public class SpinnyDice : BaseBehaviour
{
    [SerializeField]
    private GameObject[] m_numbers;

    private const float CROSSFADE_TIME = 0.2f;

    private int m_currentNumber;
    private int m_lastNumber;
    private float m_crossFade;

    protected override void Start()
    {
        m_crossFade = 1f;
        m_lastNumber = 4;
        m_currentNumber = 4;
        EnableNumber(4);
    }
    
    public void EnableNumber(int n)
    {
        m_lastNumber = m_currentNumber;
        m_currentNumber = n;

        for (int i=0;i<m_numbers.Length;++i)
        {   
            // Faces other than the two involved switch off at once, so a call during a fade drops
            // the face that was fading out.
            m_numbers[i].SetActive(i == m_lastNumber || i == m_currentNumber);    
        }

        if (m_lastNumber != m_currentNumber)
        {
            // Choosing the face already shown does not restart the fade, and SetAlphas makes that
            // face fully opaque.
            m_crossFade = 0f;
        }

        SetAlphas();
    }

    protected override void Update()
    {
        if(m_crossFade<1f)
        {
            m_crossFade += Time.deltaTime / CROSSFADE_TIME;
            if (m_crossFade >= 1f)
            {
                m_crossFade = 1f;
                // The outgoing face is hidden only once the fade completes, and only when it is not
                // the face now shown.
                if (m_lastNumber != m_currentNumber)
                    m_numbers[m_lastNumber].SetActive(false);
            }

            SetAlphas();
        }
    }

    void SetAlphas()
    {
        var canvasGroup = m_numbers[m_currentNumber].GetComponent<CanvasGroup>();

        if (m_currentNumber != m_lastNumber)
        {   
            canvasGroup.alpha = m_crossFade;
            canvasGroup = m_numbers[m_lastNumber].GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1f - m_crossFade;
        }
        else
        {
            canvasGroup.alpha = 1f;
        }
    }
}
