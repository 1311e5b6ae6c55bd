/*
 * Shows digits in a child Text. SetNumberFont creates that child once and clears it. GetNumberFont
 * sets the text, and SetNumberFont must have run before it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORLATIA.Font
{
    public class NumberFontImage : MonoBehaviour
    {
        private Text number;

        public void SetNumberFont()
        {
            if (number == null)
            {
                GameObject obj = new GameObject("Number");
                obj.transform.SetParent(transform);
                number = obj.AddComponent<Text>();
            }
            number.text = string.Empty;
        }

        public void GetNumberFont(string digits)
        {
            number.text = digits;
        }
    }
}
