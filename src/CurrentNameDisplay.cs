/*
 * Scrambles the displayed name by inserting random characters whenever the player's velocity jumps
 * sharply, and keeps scrambling every frame once the name is long.
 */
using System;
using TMPro;
using UnityEngine;

public class CurrentNameDisplay : MonoBehaviour
{
    public string CurrentName = "Zane";
    public string Characters = "@!@#$%^&*()_+-=[]{};':\"\\|,.<>/?abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
    public TextMeshProUGUI NameText;
    public Rigidbody Player;
    private Vector3 LastSpeed = new Vector3(0, 0, 0);
    void Start()
    {
        
    }

    void Update()
    {
        // Fires on a velocity change of at least 20 between frames. Once the name reaches 50
        // characters this is true every frame, so the name grows until the reset below.
        if((Player.velocity - LastSpeed).magnitude >= 20 || CurrentName.Length >= 50)
        {
            // Range(1, 5) yields 1 to 4, and the loop runs randomCount + 1 times, so 2 to 5
            // characters are inserted.
            int randomCount = UnityEngine.Random.Range(1, 5); for (int i = 0; i <= randomCount; i++) { int RandomIndex = UnityEngine.Random.Range(1, CurrentName.Length - 2); CurrentName = CurrentName.Substring(0, RandomIndex) + Characters[UnityEngine.Random.Range(0, Characters.Length - 1)] + CurrentName.Substring(RandomIndex); }
            NameText.text = CurrentName;
        }
        if (CurrentName.Length >= 10000)
        {
            CurrentName = "Zoinne";
            NameText.fontSize = NameText.fontSize * .9f;
        }
        LastSpeed = Player.velocity;
    }
}
