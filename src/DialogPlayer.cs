using UnityEngine;

public class DialogPlayer : MonoBehaviour
{
    public string currentDialog;

    // The dialog data is not here: only the key is played and recorded.
    public void Play(string key)
    {
        currentDialog = key;
        SavedGame.Get().dialogs[key] = "Played";
        Debug.Log("Dialog " + key);
    }
}
