using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

/// <summary>
/// Escape toggles the pause menu, and Frozen tracks whether the game is paused.
/// </summary>
public class Settings : MonoBehaviour
{
    public bool Frozen;
    public GameObject SettingMenu;
    public CanvasGroup SceneStuff;

    [SerializeField] private Slider brightness;
    [SerializeField] private Slider sound;
    public GameObject otherUI;



    // Start is called before the first frame update
    void Start()
    {
        SettingMenu.SetActive(false);
        Frozen = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) 
        {
            //just uses esc to trigger things
            if (!Frozen)
            {
                OpenSettings();
            }
            else 
            { 
                CloseSettings();
            }
        }
    }

    /// <summary>
    /// Loads the scene by name, so "Title" must be in the build's scene list.
    /// </summary>
    public void GoInside() 
    { 
        //May not be used but could be used for debuging or could be used for main menu
        SceneManager.LoadScene("Title");
    }


    public void OpenSettings() 
    {
        Frozen = true;
        // Halts physics and scaled time. Anything timed with Time.time waits until the menu
        // closes.
        Time.timeScale = 0;
        SettingMenu.SetActive (true);
        SceneStuff.interactable = false;
    }
    public void CloseSettings()
    {
        // Restores normal speed by setting timeScale to 1, whatever it was before pausing.
        Time.timeScale = 1;
        Frozen = false;
        SettingMenu.SetActive (false);
        // Scene controls are made interactable again when the menu closes.
        SceneStuff.interactable = true;
    }



    public void fixbrightness()
    { 
        Debug.Log("Hey who turned the lights off");
        RenderSettings.ambientIntensity = brightness.value;
    }




    public void fixaudio()
    {
        AudioListener.volume = sound.value;
    }
}
