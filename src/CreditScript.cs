using UnityEngine;
using UnityEngine.Rendering;
using TMPro;

/// <summary>
/// CreditsProbably is public so it can be assigned from the scene.
/// </summary>
public class CreditScript : MonoBehaviour
{
    public GameObject CreditsProbably;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void WakeUp()
    {
        CreditsProbably.SetActive(true);
    }

    public void Dormir()
    {
        CreditsProbably.SetActive(false);
    }
}
