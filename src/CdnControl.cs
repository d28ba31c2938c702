using Ext.Unity3D.Cdn;

namespace Quaretra
{
	/// <summary>
	/// How the CDN files the game loads by hand (help images) are saved and read back: as textures.
	/// </summary>
	public static class CdnControl
	{
		public const WWWFile.TYPE SAVE_TYPE = WWWFile.TYPE.TEXTURE;
	}
}
