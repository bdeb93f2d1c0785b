/*
 * Grants a premium sticker pack from the album container and records the grant in ZPlayerPrefs
 * under a key built from the chest id. A one-time chest hides its object once granted, both at
 * Start and right after granting. A repeatable chest grants on every call and only rewrites the
 * flag.
 */
using DRARITEC.Album;
using UnityDI.SceneObjectBinding;
using UnityDI;
using UnityEngine;

namespace DRARITEC.DormeNo.Location
{
    public class AddSecretChest : SceneObject
    {
        [Dependency]
        public AlbumState AlbumState { get; set; }

        [SerializeField, Header("Выдавать сундук только один раз?")]
        private bool _isOneTime;

        [SerializeField, Header("ID cундука, нужно для сохранения состояния выдан/невыдан")]
        private string _chestId;

        private string ChestIdStr => "ChestAdded" + _chestId;

        private bool _chestAlreadyAdded;

        private void Start()
        {
            // Only a stored 1 counts as granted; e.g. id 7 reads the key ChestAdded7.
            _chestAlreadyAdded = ZPlayerPrefs.GetInt(ChestIdStr) == 1;
            if(_chestAlreadyAdded && _isOneTime)
            {
                gameObject.SetActive(false);
            }
        }

        public void AddChest()
        {
            // The pack is marked premium before the one-time check, even when the call then
            // returns early.
            var chestPack = AlbumState.Container.Resolve<StickersPack>("PremiumStickerPack");;
            chestPack.Data.IsPremium = true;

            if (_isOneTime)
            {
                if(_chestAlreadyAdded)
                {                    
                    return;
                }

                AlbumState.AddStickerPack(chestPack, null);
                ZPlayerPrefs.SetInt(ChestIdStr, 1);

                gameObject.SetActive(false);
            }
            else
            {             
                AlbumState.AddStickerPack(chestPack, null);
                ZPlayerPrefs.SetInt(ChestIdStr, 1);
            }          

            IAPLoggingHelper.LogIAPEvent("Swamp", IAPLogKeys.secret_chest, IAPLogVals.find_secret_chest);            
        }
    }
}
