/*
 * Copy reads the text of the assigned label into a local. The Text label wins when both labels are
 * set, and the text stays empty when neither is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Game.Utils
{
	public class CopyToClipboard : MonoBehaviour
    {
        [SerializeField]
        private Text _textLabel;

        [SerializeField]
        private TextMeshProUGUI _textMeshProLabel;

        public void Copy()
        {
            string text = string.Empty;

            if (_textLabel != null)
            {
                text = _textLabel.text;
            }
            else if (_textMeshProLabel != null)
            {
                text = _textMeshProLabel.text;
            }
        }
    }
}
