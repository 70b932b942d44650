/*
 * A serializable record of one cross-promotion campaign. ZensabexSystem shows it only when show is
 * set and game_id is not among the installed apps. HasVideo picks between video playback and an
 * image download.
 */
using System;
using zaltanix.corebase.loc;
using Zaltanix.Zensabex;
using zaltanix.corebase.tools;
namespace Zaltanix.Zensabex
{
	[Serializable]
	public class ZensabexGameDynamicModel
	{
		public bool show;
		public int game_id;
		public int reward;
		public string image;
		public string store_ios;
		public string store_android;
		public string video;
		public string game_name;

		public bool HasVideo()
		{
			return !String.IsNullOrEmpty(video);
		}
	}
}
