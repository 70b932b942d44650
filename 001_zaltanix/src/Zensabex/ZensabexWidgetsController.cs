/*
 * Owns the scene's list of promotion widgets and drives them through ZensabexSystem. Initialize
 * must run first, so each widget attaches its video handlers and starts hidden. EnableZensabex
 * binds campaigns to the widgets and resumes those in video mode. A widget becomes visible only
 * when the system reports its visual through OnImageUploadedCallback. DisableZensabex resets the
 * system and hides and disposes every widget.
 */
using System;
using Zaltanix.IdleMarket.Model;
using zaltanix.ui;
using UnityEngine;
using Zenject;
using System.Collections.Generic;

namespace Zaltanix.Zensabex
{
	public class ZensabexWidgetsController : MonoBehaviour
	{
		[Inject]
		private ZensabexSystem _zensabexSystem;
		[Inject]
		private MenuProvider _menuProvider;
		[Inject]
		private MarketGameStaticModel _staticModel;
		public List<ZensabexWidget> widgets;


		// PUBLIC =======================================================
		public void Initialize()
		{
			Debug.Log($"#ZensaBex# Initializing widgets.");
			for (int i = 0; i < widgets.Count; ++i)
			{
				widgets[i].Initialize();
				widgets[i].Hide();
			}
			Debug.Log($"#ZensaBex# Done.");
		}

		public void EnableZensabex()
		{
			if ((_staticModel.GetConfiguration() as MarketConfigurationStaticModel).isZensaBexEnabled)
			{
				_zensabexSystem.EnableSystem(widgets, OnImageUploadedCallback);
				foreach (ZensabexWidget widget in widgets)
				{
					// IsShowingVideo can be left over from an earlier enable, because Dispose does
					// not clear it, so such widgets are told to play again.
					if (widget.IsShowingVideo)
					{
						widget.ResumeVideo();
					}
					else if (widget.IsShowingStaticImage)
					{
					}
				}
			}
		}

		public void DisableZensabex()
		{
			_zensabexSystem.DisableSystem();
			
			foreach(ZensabexWidget widget in widgets)
			{
				widget.Hide();
				widget.Dispose();
			}
		}

		// PRIVATE ======================================================
		private void OnImageUploadedCallback(int widgetIndex)
		{
			// Indices outside the list are ignored, so index 2 with two widgets does nothing. Show
			// also registers the impression for that widget's campaign.
			if (widgetIndex >= 0 && widgetIndex < widgets.Count)
			{
				Debug.Log($"#ZensaBex# Image for widget {widgetIndex} downloaded.");
				widgets[widgetIndex].Show();
			}
		}


	}
}
