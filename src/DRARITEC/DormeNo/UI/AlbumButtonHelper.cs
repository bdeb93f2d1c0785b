/*
 * Base window that shows or hides an album button and pulses the gameplay HUD's album icon. Awake
 * takes the album animator from the opened GameplayInterface. Start waits one frame, asks
 * AlbumState whether the button is available, and if so starts a loop that fires the show trigger
 * every three seconds while unopened chests exist. OpenAlbum subscribes to Closed, so closing the
 * window then reports an album button click to the gameplay interface.
 */
using System.Collections;
using DRARITEC.Album;
using DRARITEC.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
	public abstract class AlbumButtonHelper : Window
	{
		[SerializeField] private GameObject _albumButton;
		private Animator _albumAnimator;

		[Dependency]
		public AlbumState AlbumState { get; set; }

		public override void Awake()
		{
			base.Awake();
			var gameplayInterface = UIController.OpenedInterface as GameplayInterface;
			if (gameplayInterface != null)
			{
				_albumAnimator = gameplayInterface.AlbumButtonAnimator;
			}
		}

		public override void Start()
		{
			StartCoroutine(CheckAlbumButton());
		}

		public virtual void OpenAlbum() 
		{ 
            Closed += OnClosed;
		}

		private IEnumerator AlbumIconAnimationCoroutine()
		{
			while (true)
			{
				// Ends the loop for good when Awake found no GameplayInterface.
				if (_albumAnimator == null)
				{
					Debug.LogError("[SelectCharacterWindow] _albumAnimator is null");
					yield break;
				}

				if (AlbumState.UnopenedChestsCount > 0)
				{
					_albumAnimator.SetTrigger("show");
				}

				yield return new WaitForSeconds(3);
			}
		}

		private void OnClosed(Window window)
		{
			var gameplayInterface = UIController.OpenedInterface as GameplayInterface;
			if (gameplayInterface != null)
			{
				gameplayInterface.ButtonAlbumClicked();
			}
		}

		protected IEnumerator CheckAlbumButton()
		{
			yield return new WaitForEndOfFrame();
			bool albumBtn = AlbumState.CheckAlbumButton();

			_albumButton.SetActive(albumBtn);

			if (albumBtn)
			{
				StartCoroutine(AlbumIconAnimationCoroutine());
			}
			else
			{
				Debug.LogWarning("Кнопка альбома не доступна");
			}

		}

		private void OnDestroy() 
		{
		    Closed -= OnClosed;           
		}
	}
}
