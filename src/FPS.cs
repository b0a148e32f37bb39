/*
 * Shows the current frame rate, truncated to an integer, from unscaled frame time; 0.016 seconds
 * shows 62.
 */
using TMPro;
using Unity.VisualScripting;
using UnityEngine;

public class FPS : MonoBehaviour
{
    private TextMeshProUGUI Counter;
    void Start()
    {
        Counter = transform.GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        
        Counter.text = ((int)(1/Time.unscaledDeltaTime)).ToString();
    }
}
