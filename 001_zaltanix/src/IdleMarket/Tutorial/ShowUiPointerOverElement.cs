/*
 * Shows the UI pointer over the object found by name, plus an offset, or logs an error if none
 * exists; it finishes either way.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class ShowUiPointerOverElement : TutorialAction
	{
		public FsmString ElementName;
		public FsmVector2 Offset;

		public override void OnEnter()
		{
			GameObject elementObject = GameObject.Find(ElementName.Value);

			if (elementObject != null)
			{
				TutorialSystem.ShowUiPointer(elementObject, Offset.Value);
			}
			else
			{
				Debug.LogError("Unable to find object with name " + ElementName.Value);
			}

			Finish();
		}
	}
}
