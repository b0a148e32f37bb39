/*
 * Runs a title menu: on start it shows the title group, hides the credits and Journey button, and
 * sets a random background sprite. Credit, help and back handlers switch the title group against
 * the credit and settings panels, and GoOutside loads the Terrain scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;




public class SceneSwapper : MonoBehaviour
{
public CanvasGroup titleScreen;
public GameObject CreditScreen;
public GameObject SettingsMenu;
public Button Journey;
public Sprite Tundra;
public Sprite Desert;
public Sprite Swamp;
public Sprite Forest;
public UnityEngine.UI.Image Background;
public Button Assist;
    // Start is called before the first frame update


    void Start()
    {
        titleScreen.interactable = true;
        titleScreen.alpha = 1;
        CreditScreen.SetActive(false);
        Journey.gameObject.SetActive(false);
        Journey.interactable = false;
        List<Sprite> backgroundList = new List<Sprite>();
        backgroundList.Add(Tundra);
        backgroundList.Add(Desert);
        backgroundList.Add(Swamp);
        backgroundList.Add(Forest);
        RandomBackdrop(backgroundList);
    }


public void GoOutside()
    
    {
        SceneManager.LoadScene("Terrain");
        
    }

public void RandomBackdrop(List<Sprite> toPick)
    {
        // The integer overload of Random.Range excludes its upper bound, so the index is 0 to 3,
        // matching the four sprites Start adds.
        int toChange = Random.Range(0, 4);
        Background.sprite = toPick.ElementAt(toChange);
        
    }

public void WhoDidThis()
    {
        // Alpha 0 only hides the group; clearing interactable also stops its controls taking
        // clicks.
        titleScreen.interactable = false;
        titleScreen.alpha = 0;
        CreditScreen.SetActive(true);
        Journey.gameObject.SetActive(true);
        Journey.interactable = true;
    }

public void NeedHelp()
    {
        // Alpha stays at 1 here, so the settings menu opens over a visible but unresponsive title.
        titleScreen.interactable = false;
        SettingsMenu.SetActive(true);
        Assist.gameObject.SetActive(true);
        Assist.interactable = true;
    }

/// <summary>
/// Undoes only what WhoDidThis set; SettingsMenu and Assist stay as they are.
/// </summary>
public void WaitNoGoBack()
    {
        titleScreen.alpha = 1;
        titleScreen.interactable = true;

        CreditScreen.SetActive(false);
        Journey.interactable = false;
        Journey.gameObject.SetActive(false);
        Debug.Log("LETMEOUTLETMEOUT");
        

    }


}
