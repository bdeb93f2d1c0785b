/*
 * Loads a content prefab asynchronously from the controller's UI bundle and instantiates it inside
 * a placeholder, which by default is the window's appearing part. Each completed load replaces any
 * earlier content. Close disposes the load subscription.
 */
using System;
using DRARITEC.DormeNo.UI;
using UniRx;
using UnityEngine;

namespace DRARITEC.UI
{
    public class CustomContentWindow : Window
    {
        private IDisposable _disposable;
        protected AssetBundleRequest _request;
        
        protected virtual GameObject ContenrPlaceholder { get { return _appearingPart; } }
		
        public GameObject Content { get; private set; }

	    /// <summary>
	    /// Reads Content.name, so it is only meaningful after a load has completed.
	    /// </summary>
	    public string ContentName { get { return Content.name; } }
        public override void Close()
        {
            base.Close();
            if (_disposable != null)
                _disposable.Dispose();
        }

        protected virtual void ContentResourceLoaded()
        {
           
            // The previous content is destroyed so that only one instance stays under the
            // placeholder.
            if (Content != null)
                Destroy(Content);
            var prefab = _request.asset;
            Content = Instantiate(prefab) as GameObject;
            Content.transform.SetParent(ContenrPlaceholder.transform);
            Content.transform.localScale = Vector3.one;
            Content.transform.localPosition = Vector3.zero;
            var rectTransform = Content.GetComponent<RectTransform>();
            // Zero offsets make the content match its anchors within the placeholder.
            rectTransform.offsetMax = rectTransform.offsetMin = Vector2.zero;
        }

        public virtual void SetContent(string contentPrefabPath)
        {
			// Requires the injected controller to be a UIController whose BundleUi is already
			// loaded.
			var uiController = UIController as UIController;
            _request = uiController.BundleUi.LoadAssetAsync<GameObject>(contentPrefabPath);
			// ContentResourceLoaded runs when the asset request completes.
			_disposable = _request.AsObservable().DoOnCompleted(ContentResourceLoaded).Subscribe();
        }
        
         public virtual void SetContent(string contentPrefabPath, string localizationKey)
        {
			var uiController = UIController as UIController;
            _request = uiController.BundleUi.LoadAssetAsync<GameObject>(contentPrefabPath);
			_disposable = _request.AsObservable().DoOnCompleted(ContentResourceLoaded).Subscribe();
        }
    }
}
