/*
 * Album offer window whose OpenAlbum runs the optional OnAlbumOpened callback, closes itself, logs
 * the album-open event and requests the progress details window.
 */
using System;
using DRARITEC.UI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.UI
{
	public class AlbumOfferWindow : AlbumButtonHelper
	{
	    public Action OnAlbumOpened;
		public override void OpenAlbum()
		{
			base.OpenAlbum();
		    if (OnAlbumOpened != null)
		    {
		        OnAlbumOpened();
		    }
			Close();
			IAPLoggingHelper.LogIAPEvent(IAPGroups.IAP, IAPLogKeys.album_open, IAPLoggingHelper.AlbumWhereOpened);
            // Set after Close, which clears this flag when a GameplayInterface is open, so opening
            // the album leaves it true.
            AlbumState.ShowProgressDetailsWindowOnAwake = true;
		}

		public override void Close()
		{
			if (UIController.OpenedInterface is GameplayInterface)
			{
				AlbumState.ShowProgressDetailsWindowOnAwake = false;
			}
			base.Close();
		}
	}
}
