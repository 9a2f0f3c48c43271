/*
 * Writes the float that a slider event passes in to the Text component on the same GameObject.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Tools
{
    public class SliderHelper : MonoBehaviour
    {
        private Text label;

        private void Start()
        {
            // The label is found in Start; calls before Start would hit a null label.
            label = GetComponent<Text>();
        }

        public void OnSliderChanged(float value)
        {
            // Invariant culture keeps '.' as the decimal separator, so 0.5 shows as "0.5".
            label.text = value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
