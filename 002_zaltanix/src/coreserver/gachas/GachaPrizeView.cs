/*
 * Base for prize views. Setup stores the model and calls Show, which fills the view in a fixed
 * order: asset, value, then highlight.
 */
using UnityEngine;
using zaltanix.coreserver.calls.gachas;
using TMPro;
using UnityEngine.UI;

namespace zaltanix.coreserver.gachas{

	public abstract class GachaPrizeView : MonoBehaviour{
		protected GachaPrizesModel model;

		public abstract void Setup(GachaPrizesModel model);

		protected abstract void SettupJson();
		protected abstract void SetupValue();
		protected abstract void SetupHighlitght();

		protected void Show (
		){
			SettupJson();
			SetupValue();
			SetupHighlitght();
		}
	}
}
