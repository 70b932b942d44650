/*
 * Shows a character prize by instantiating, under this view, the Resources prefab named by the
 * model's json path. The value and highlight steps do nothing.
 */
using zaltanix.coreserver.calls.gachas;
using UnityEngine;

namespace zaltanix.coreserver.gachas{
public class CharacterGachaView : GachaPrizeView{

	public GameObject prefab{
		get;
		private set;
		
	}
	public override void Setup(zaltanix.coreserver.calls.gachas.GachaPrizesModel model) {
		this.model = model;
		Show();
	}

	protected override void SettupJson()
	{
		prefab = GameObject.Instantiate(Resources.Load(model.json) as GameObject);
		prefab.transform.SetParent(this.transform,false);
	}

	protected override void SetupHighlitght()
	{
		//Nothing
	}

	protected override void SetupValue()
	{
		//Nothing
	}
}
}
