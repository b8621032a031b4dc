using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Music and sound on/off. Each button flips its setting through AudioMgr, which applies and
	/// saves it; the UIOnOff beside it shows the current state.
	/// </summary>
	public class UISettings : UIBase
	{
		public UIOnOff music;
		public UIOnOff sound;

		public override void Show(Hashtable param)
		{
			base.Show(param);
			Refresh();
		}

		public void OnMusicBtn()
		{
			AudioMgr audio = GetAudioMgr();
			if (audio == null)
				return;
			audio.SetEnableBGMusic(!audio.IsBGMusicEnabled());
			Refresh();
		}

		public void OnSoundBtn()
		{
			AudioMgr audio = GetAudioMgr();
			if (audio == null)
				return;
			audio.SetEnableSfx(!audio.IsSfxEnabled());
			Refresh();
		}

		private void Refresh()
		{
			AudioMgr audio = GetAudioMgr();
			if (audio == null)
				return;
			if (music != null)
				music.Set(audio.IsBGMusicEnabled());
			if (sound != null)
				sound.Set(audio.IsSfxEnabled());
		}
	}
}
