/*
 * ShowMessage sets the text and shows the panel, and a Hide coroutine hides the panel after the
 * given seconds; Awake publishes the instance that FixedManager calls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short message and hides it after a while.
/// </summary>
public class Toast : MonoBehaviour
{
    public static Toast instance;
    public GameObject panel;
    public Text messageText;

    void Awake()
    {
        instance = this;
    }

    public void ShowMessage(string text, float seconds)
    {
        messageText.text = text;
        panel.SetActive(true);
        // Without this, an older Hide could close the panel early on a newer message.
        StopAllCoroutines();
        StartCoroutine(Hide(seconds));
    }

    IEnumerator Hide(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        panel.SetActive(false);
    }
}
