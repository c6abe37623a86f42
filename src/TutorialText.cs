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
    /// wait, so it appears together with the next letter.
    /// </summary>
    IEnumerator TextAnimation()
    {
        for (int i = 0; i < textlist.Length; i++)
        {
            text = text.Insert(i, textlist[i].ToString());
            TextToShow.Text = text;
            if (textlist[i].ToString() == " ")
            {

            }
            else if (textlist[i].ToString() == ".")
            {
                yield return new WaitForSeconds(speed * 7);
            }
            else
            {
                yield return new WaitForSeconds(speed);
            }
        }
        yield return 0;
    }
}
