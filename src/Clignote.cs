/*
 * Makes the attached Text blink: it stays white while its alpha follows a sine of time since level
 * load, clamped between 0.2 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.BriroRex.Rush
{
    public class Clignote : MonoBehaviour
    {
        Color myColor;
        float myAlpha = 1;

        private void Update()
        {

            myAlpha = Mathf.Sin(2 * Time.timeSinceLevelLoad) + 1.2f;
            myAlpha = Mathf.Clamp(myAlpha, 0.2f, 1);
            myColor = new Color(1, 1, 1, myAlpha);

            GetComponent<Text>().color = myColor;


        }
    }
}
