/*
 * Once in Start, replaces a UI Text's contents with the Localizatron translation of key, and logs
 * an error when the object has no Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizatronCall : MonoBehaviour
{

    [HideInInspector]
    public int index;
    [HideInInspector]
    public string key;
    private Text t;

    void Start()
    {
        // t stays null without a Text component, which sends TextLanguageUpdate to its error
        // branch.
        if (GetComponent<Text>() != null)
        {
            t = GetComponent<Text>();
        }
        TextLanguageUpdate();
    }

    void TextLanguageUpdate()
    {
        if (t != null)
        {
            t.text = Singleton<Localizatron>.Instance.Translate(key);
        }
        else
        {
            Debug.Log("Localizatron ERROR: No text component found. Obj :" + gameObject);
        }
    }


}
