/*
 * Shows a resource prize as an icon sprite with its amount, tinted when the model is highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using zaltanix.coreserver.calls.gachas;

namespace zaltanix.coreserver.gachas{
	public class IconGachaView : GachaPrizeView{
		public Image imgHolder;
		private Sprite icon;
		public Color highlightColor;

		public TextMeshProUGUI valueText;

		public override void Setup(GachaPrizesModel model){
			this.model = model;
			Show();
		}

		protected override void SetupHighlitght(){
			// There is no else branch, so a view that is not highlighted keeps the image's
			// existing color.
			if(model.highlight){
				imgHolder.color = highlightColor;
			}
		}

		protected override void SettupJson(){
			// For json "Gold" it loads the "GoldIcon" resource and takes its SpriteRenderer
			// sprite.
			icon = (Resources.Load(model.json + "Icon") as GameObject).GetComponent<SpriteRenderer>().sprite;
			imgHolder.sprite = icon;         
		}

		protected override void SetupValue(){
            valueText.text = model.value.ToString();
        }	
	}
}
