/*
 * Keeps one persistent instance that listens for Ctrl+Slash until Constants.isReal turns true.
 * That key combination plays the hint clip and sets the flag, which ends the listening.
 */
using UnityEngine;
using Hellmade.Sound;

public class patch : MonoBehaviour
{
    public static patch instance;
    public AudioClip hint;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A later copy removes itself so the first instance stays the only one.
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnGUI()
    {
        if (Event.current.rawType == EventType.KeyDown && !Constants.isReal)
        {
            EventCallBack(Event.current);
        }
    }

    void EventCallBack(Event e)
    {
        bool control_pressed = (e.modifiers & EventModifiers.Control) != 0;
        if (!control_pressed)
            return;

        // Every Ctrl key event is consumed here, not only Slash.
        e.Use();
        if (e.keyCode == KeyCode.Slash)
        {
            EazySoundManager.PlayUISound(hint);
            Constants.isReal = true;
        }
    }
}
