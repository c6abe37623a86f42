using UnityEngine;
using System.Collections;

public class TutorialText : MonoBehaviour
{

    public dfLabel TextToShow;

    private string text;
    private char[] textlist;
    private float speed = 0.03f;

    public void ShowText()
    {
        text = "";
        textlist = TextToShow.Text.ToCharArray();
        StartCoroutine(TextAnimation());
    }

    /// <summary>
    /// Each character waits 0.03 s and a period waits 0.21 s (seven times as long). A space adds no
    /// wait, so it appears together with the next letter. The waits are in real time, so windows shown
    /// while play is paused still type.
    /// </summary>
    IEnumerator TextAnimation()
    {
        for (int i = 0; i < textlist.Length; i++)
        {
            text = text.Insert(i, textlist[i].ToString());
            TextToShow.Text = text;
            if (textlist[i] == ' ')
            {

            }
            else if (textlist[i] == '.')
            {
                for (float t = 0; t < speed * 7; t += Time.unscaledDeltaTime) yield return new WaitForEndOfFrame();
            }
            else
            {
                for (float t = 0; t < speed; t += Time.unscaledDeltaTime) yield return new WaitForEndOfFrame();
            }
        }
        yield return 0;
    }
}
