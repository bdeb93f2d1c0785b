/*
 * Holds a serialized title ChapterView and fields for chapter titles, the album window and the
 * last page; Awake, UpdateTitle and Update have empty bodies.
 */
using DRARITEC.DormeNo.View;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
    public class AlbumTitleController : MonoBehaviour
    {
        [SerializeField]
        private ChapterView _albumTitlePage;
        ChapterView[] _titles;
        AlbumWindow _album;

        PageView _lastCurrentView;

        private void Awake()
        {
        }

        private void UpdateTitle(PageView page)
        {
        }

        public void Update()
        {
        }
    }
}
