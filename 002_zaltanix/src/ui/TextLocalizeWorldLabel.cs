/*
 * Same localisation as TextLocalize, but for a world-space TextMeshPro label: the text is set at
 * Start and again on SwitchLanguage, ignoring the code argument.
 */
using TMPro;
using UnityEngine;

namespace zaltanix.ui {
    
    public class TextLocalizeWorldLabel : MonoBehaviour {
        public string key;
        public string sheet;
        
        void Start() {
            Localize();
        }
        
        public void SwitchLanguage(LanguageCode code) {
            Localize();
        }
        
        public void Localize() {
            TextMeshPro text = GetComponent<TextMeshPro>();
            
            // An empty key clears the text; the sheet is passed only when it is set.
            string txtToSet = string.IsNullOrEmpty(key) ? "" : 
                string.IsNullOrEmpty(sheet)  ? Language.Get(key) : 
                Language.Get(key, sheet);            
            
            if (text != null) {
                text.text = txtToSet;
            }
        }
    }
}
