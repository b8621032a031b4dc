using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Music and sound on/off, and the user-data reset. Each on/off button flips its setting through
	/// AudioMgr, which applies and saves it; the UIOnOff beside it shows the current state.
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

		/// <summary>Clears the user data; the world map goes back to loading once it regains focus.</summary>
		public void OnResetBtn()
		{
			GetUserDataMgr().LoadFromJSON("{}", true);
			GetNotifyMgr().PostNotify(NotifyType.PlayerPrefsReset, this);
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
