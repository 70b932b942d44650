/*
 * Popup that builds prize views from GachaPrizesModel entries. Resource prizes become icons in a
 * grid; character prizes become a model under a placeholder seen by a preview camera. OnShow turns
 * the camera on and resets the close callbacks, OnClose(action) adds callbacks, and OnClose()
 * tears the views down and fires the callbacks.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase;
using zaltanix.coreserver.calls.gachas;
using zaltanix.gacha;
using zaltanix.ui;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.coreserver.gachas{
	public class GachaPanel : PopupMenu{
		[HeaderAttribute("UI References")]
		
		[SerializeField]
		private RectTransform iconsGrid = null;

		[SerializeField]
		private Camera previewCamera = null;

		[SerializeField]
		private Transform characterPlaceHolder = null;

		[SerializeField] 
		private GameObject IconGachaView = null;

		[SerializeField] 
		private GameObject CharacterGachaView = null;

		
		[Inject(Id = "localplayer")] 
		private IGameDynamicModel model = null;
		
		[Inject] 
		private IGameStaticModel staticModel = null;

		private GachaPrizesModel[] prizes;

		private Dictionary<GachaType, System.Action<GachaPrizesModel>>creationFunctions= 
			new Dictionary<GachaType,Action<GachaPrizesModel>>();

		private List<GameObject> iconsCreated = new List<GameObject>();
		private GameObject createdCharacter;

		private UnityEngine.Events.UnityAction onCloseEvent;

		private void Awake()
		{
			// Setup dispatches through this map, so a prize type not added here throws
			// KeyNotFoundException.
			creationFunctions.Add(GachaType.RESOURCES, CreateIconGachaView);
			creationFunctions.Add(GachaType.CHARACTERS, CreateCharacterGachaView);
			previewCamera.gameObject.SetActive(false);
		}
		
		public void Setup(params GachaPrizesModel[] prizes)
		{
			foreach (var p in prizes)
			{
				creationFunctions[p.Type].Invoke(p);
			}
		}

		private void CreateIconGachaView(GachaPrizesModel model)
		{
			var view = Tools.Instantiate<IconGachaView>(this.IconGachaView);
			view.Setup(model);
			view.transform.SetParent(iconsGrid.transform,false);
			iconsCreated.Add(view.gameObject);
		}
		private void CreateCharacterGachaView(GachaPrizesModel model)
		{
			var view = Tools.Instantiate<CharacterGachaView>(this.CharacterGachaView);
			view.Setup(model);
			view.transform.SetParent(characterPlaceHolder,false);
			createdCharacter = view.gameObject;
		}

		public void OnShow() {
			previewCamera.gameObject.SetActive(true);
			// Callbacks added before OnShow are discarded here, so register with OnClose(action)
			// after showing.
			onCloseEvent = () => {};
		}

		public void OnClose() {
			previewCamera.gameObject.SetActive(false);
			// Destroy takes effect at the end of the frame, so the children are detached first to
			// empty the placeholder and the grid at once.
			characterPlaceHolder.DetachChildren();
			Destroy(createdCharacter);
			iconsGrid.GetComponent<GridLayoutGroup>().transform.DetachChildren();
			foreach (var item in iconsCreated)
			{
				Destroy(item);
				
			}
			// The callbacks are nulled after each close, so a second OnClose() without an OnShow
			// in between throws NullReferenceException.
			onCloseEvent();
			onCloseEvent = null;
		}

		public void OnClose(UnityEngine.Events.UnityAction onCloseAction) {
			onCloseEvent += onCloseAction;
		}
	}
}
