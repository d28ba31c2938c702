namespace Quaretra.Network.Model.Protocol
{
	/// <summary>
	/// The kinds of daily schedule mission (ScheduleData.type) that playing a song can fulfil,
	/// numbered as SelectMusicControl lists them.
	/// </summary>
	public static class MissionType
	{
		public const short PLAY_ALBUM = 1;
		public const short PLAY_ALBUM_LEVEL = 2;
		public const short PLAY_MUSIC_LEVEL = 3;
	}
}
