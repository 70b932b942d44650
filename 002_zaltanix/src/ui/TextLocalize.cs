/*
 * Sets the TextMeshProUGUI text on this object from the localisation table at Start and on every
 * SwitchLanguage call. The language code argument is ignored and the text is looked up again.
 */
using TMPro;
using UnityEngine;

namespace zaltanix.ui {
    public class TextLocalize : MonoBehaviour {
        public string key;
        public string sheet;
        
        // Start is called before the first frame update
        void Start() {
            Localize();
        }

        public void SwitchLanguage(LanguageCode code) {
            Localize();
        }

        public void Localize() {
            
            TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();

            // An empty key gives empty text; the sheet is passed to Language.Get only when it is
            // set.
            string txtToSet = string.IsNullOrEmpty(key) ? "" : 
                string.IsNullOrEmpty(sheet)  ? Language.Get(key) : 
                Language.Get(key, sheet);            
            
            if (text != null) {
                text.text = txtToSet;
            }
        }
    }
}
