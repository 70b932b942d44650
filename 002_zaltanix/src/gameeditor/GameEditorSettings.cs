/*
 * Holds two sets of layout sizes for the debug editor, one for desktop and one for mobile, in a
 * ScriptableObject asset. EnableMobileUI or EnableDesktopUI picks the active set, and the
 * top-level properties read from it. Until one of them is called, the active set is null and every
 * property throws. The menu position and height are worked out from the bar sizes and the screen
 * height instead of being stored.
 */
using System;
using UnityEngine;

namespace zaltanix.gameeditor
{
	[CreateAssetMenu(fileName = "GameEditorSettings", menuName = "Zaltanix/Game Editor Settings")]
	public class GameEditorSettings : ScriptableObject
	{
		[SerializeField] PlatformGameEditorSettings desktopUI;
		[SerializeField] PlatformGameEditorSettings mobileUI;

		/// <summary>
		/// Null until a platform set is chosen.
		/// </summary>
		protected PlatformGameEditorSettings _currentPlatformSettings;
		public PlatformGameEditorSettings currentPlatformSettings {get { return _currentPlatformSettings; }}

		public int menuBarHeight {get { return _currentPlatformSettings.menuBarHeight; }}
		public int menuBarPadding {get { return _currentPlatformSettings.menuBarPadding; }}
		public int menuBarButtonWidth {get { return _currentPlatformSettings.menuBarButtonWidth; }}
		public int menuWidth {get { return _currentPlatformSettings.menuWidth; }}
		public int menuHeight {get { return _currentPlatformSettings.menuHeight; }}
		public int menuButtonW {get { return _currentPlatformSettings.menuButtonW; }}
		public int menuY {get { return _currentPlatformSettings.menuY; }}

		public int fontSize {get { return _currentPlatformSettings.fontSize; }}
		public int toggleSize {get { return _currentPlatformSettings.toggleSize; }}

		public void EnableMobileUI()
		{
			_currentPlatformSettings = mobileUI;
		}
	
		public void EnableDesktopUI()
		{
			_currentPlatformSettings = desktopUI;
		}
	}

	/// <summary>
	/// Serialized inline in the asset; the field initializers are the defaults for new assets.
	/// </summary>
	[Serializable]
	public class PlatformGameEditorSettings
	{
		[SerializeField] protected int _menuBarHeight = 40;
		public int menuBarHeight {get { return _menuBarHeight; }}
		[SerializeField] protected int _menuBarPadding = 5;
		public int menuBarPadding {get { return _menuBarPadding; }}
		[SerializeField] protected int _menuBarButtonWidth = 100;
		public int menuBarButtonWidth {get { return _menuBarButtonWidth; }}
		[SerializeField] protected int _menuWidth = 250;
		public int menuWidth {get { return _menuWidth; }}
		/// <summary>
		/// Fills the screen below the bar, minus a bottom margin; e.g. at a screen height of 1080
		/// with menuY 45 and padding 5 this gives 1030.
		/// </summary>
		public int menuHeight {get { return Screen.height - menuY - _menuBarPadding; }}
		[SerializeField] protected int _menuButtonW = 100;
		public int menuButtonW {get { return _menuButtonW; }}
		/// <summary>
		/// With the defaults, 40 + 5 = 45.
		/// </summary>
		public int menuY {get { return _menuBarHeight + _menuBarPadding; }}

		[SerializeField] protected int _fontSize = 15;
		public int fontSize {get { return _fontSize; }}
		[SerializeField] protected int _toggleSize = 10;
		public int toggleSize {get { return _toggleSize; }}
	}
}
