using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace QuaroLor
{
    internal class Banner
    {
        private readonly BannerInfo _bannerInfo;
        private GameObject _bannerInstance;
        private IParentalControl _parentalControl;

        public event Action InternetNotReachable;
        public event Action Closed;
        public event Action PageOpened;

        public Banner( [NotNull] BannerInfo bannerInfo )
        {
            _bannerInfo = bannerInfo;
        }

        public bool IsVideo()
        {
            return _bannerInfo.VideoFilename != null;
        }

        public string Id { get { return _bannerInfo.Id.ToString(); } }

        public bool IsBannerLoaded()
        {
            if (IsVideo())
            {
                return PictureCache.GetPathByFilename(_bannerInfo.ImageFilename) != null
                    && PictureCache.GetPathByFilename(_bannerInfo.VideoFilename) != null;
            }

            return PictureCache.GetPathByFilename(_bannerInfo.ImageFilename) != null;
        }

        private void OnAgeConfirmed()
        {
            Debug.Log("[Banner] Age confirmed");
            if (_parentalControl != null)
            {
                _parentalControl.AgeConfirmed -= OnAgeConfirmed;
            }
            OpenDestPage();
        }

        public void Tap()
        {
            Debug.Log( "[Banner] Tap" );
            if ( Application.internetReachability == NetworkReachability.NotReachable )
            {
                Debug.Log( "[Banner] Internet not reachable" );
                DispatchEvent( InternetNotReachable );
                return;
            }

            SendClickStatistics();
            if ( _parentalControl != null )
            {
                Debug.Log( "[Banner] Opening parental control" );
                _parentalControl.ShowParentalControl();
                return;
            }
            OpenDestPage();
        }

        public void Show( IParentalControl parentalControl, GameObject bannerInstance)
        {
            if ( !IsBannerLoaded() )
            {
                throw new Exception( "banner not loaded to cache, skipping" );
            }
            if ( _bannerInfo.VideoFilename != null )
            {
                PlayVideo();
            }
            _parentalControl = parentalControl;
            if ( _parentalControl != null )
            {
                _parentalControl.AgeConfirmed += OnAgeConfirmed;
            }

            var bannerView = bannerInstance.GetComponentInChildren<IBannerView>();
            if ( bannerView == null )
            {
                throw new Exception( "Can't find BannerView component" );
            }

            _bannerInstance = bannerInstance;
            bannerView.BannerClicked += Tap;
            bannerView.CloseClicked += CloseClicked;

            QuaroLorMain.Instance.StartCoroutine( LoadPictureAndShow( bannerView ) );
        }

        public void Close()
        {
            Debug.Log( "[Banner] Closing banner" );
            if ( _bannerInstance == null )
            {
                return;
            }
            var bannerView = _bannerInstance.GetComponentInChildren<IBannerView>();
            if ( bannerView != null )
            {
                bannerView.BannerClicked -= Tap;
                bannerView.CloseClicked -= CloseClicked;
            }
            if ( _parentalControl != null )
            {
                _parentalControl.AgeConfirmed -= OnAgeConfirmed;
            }
            _bannerInstance.GetComponentInChildren<IBannerView>().Hide();
            _bannerInstance = null;
            DispatchEvent( Closed );
        }

        private void PlayVideo()
        {
            var url = "file://" + PictureCache.GetPathByFilename(_bannerInfo.VideoFilename);
            Debug.Log( "[Banner] Showing video from: " + url );
#if UNITY_EDITOR
            Debug.LogWarning( "[Banner] Video could not be shown in editor" );
#else
            Handheld.PlayFullScreenMovie( url, Color.black, FullScreenMovieControlMode.Hidden );
#endif
        }

        private IEnumerator LoadPictureAndShow( IBannerView view )
        {

            var pictureUrl = "file://" + PictureCache.GetPathByFilename(_bannerInfo.ImageFilename);
            Debug.Log( "[Banner] Downloading banner picture from: " + pictureUrl );
            var wwwPic = new WWW( pictureUrl );
            yield return wwwPic;
            if ( !string.IsNullOrEmpty( wwwPic.error ) )
            {
                Debug.LogWarning( "[Banner] Can't download picture: " + wwwPic.error );
                yield break;
            }
            Debug.Log( "[Banner] Picture successfully downloaded" );
            SendViewStatistics();
            view.Show( wwwPic.texture );
        }

        private void OpenDestPage()
        {
            if (_parentalControl != null)
            {
                _parentalControl.AgeConfirmed -= OnAgeConfirmed;
            }
            Debug.Log( "[Banner] Opening page " + _bannerInfo.Url );
            Application.OpenURL( _bannerInfo.Url );
            SendRedirectStatistics();
            DispatchEvent( PageOpened );
            Close();
        }

        private void SendClickStatistics()
        {
            QuaroLorMain.Instance.StartCoroutine( SendStats(
                _bannerInfo.Id, BannerRequestBuilder.UserAction.Click ) );
        }

        private void SendViewStatistics()
        {
            QuaroLorMain.Instance.StartCoroutine( SendStats(
                _bannerInfo.Id, BannerRequestBuilder.UserAction.View ) );
        }

        private void SendRedirectStatistics()
        {
            QuaroLorMain.Instance.StartCoroutine( SendStats(
                _bannerInfo.Id, BannerRequestBuilder.UserAction.Redirect ) );
        }

        private void SendViewedStatistics()
        {
            QuaroLorMain.Instance.StartCoroutine( SendStats(
                _bannerInfo.Id, BannerRequestBuilder.UserAction.Viewed ) );
        }

        public static IEnumerator SendStats(string id, BannerRequestBuilder.UserAction action)
        {
            while ( Application.internetReachability == NetworkReachability.NotReachable )
            {
                Debug.Log( "Internet is not reachable" );
                yield return new WaitForSeconds( 30 );
            }

            var request = new UnityEngine.Networking.UnityWebRequest( BannerRequestBuilder.PutLogsUrl( id, action ), "PUT" );
            yield return request.Send();

            Debug.Log( "[Banner] PUT: " + request.url );
            if ( request.error != null )
            {
                Debug.LogError( "[Banner] Error sending tracking request: " + request.error );
            }
            else
            {
                Debug.Log( "[Banner] Sending tracking request succeeded" );
            }
        }

        private void CloseClicked()
        {
            Close();
            SendViewedStatistics();
        }

        private void DispatchEvent( Action evt )
        {
            if ( evt != null )
            {
                evt();
            }
        }
    }
}
