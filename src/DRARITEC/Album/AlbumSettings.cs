/*
 * Holds the configured list of every album sticker as an editor-created asset.
 */
using UnityEngine;

namespace DRARITEC.Album
{
	[CreateAssetMenu(menuName = "DB/AlbumSettings")]
	public class AlbumSettings : ScriptableObject
	{
		public StickerData[] Stickers;
	}
}
