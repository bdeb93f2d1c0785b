/*
 * Empty Interface subclass with no members of its own.
 */
namespace DRARITEC.UI
{
	public class AlbumInterface : Interface
	{
	}
}
