/*
 * A ScriptableObject asset holding the character purchase settings. It exposes the serialized
 * array directly, and also a product definition list derived from it on first use, which
 * InAppPurchases passes to the store at init.
 */
using System;
using System.Collections.Generic;
using DRARITEC.IAP;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.DormeNo.InAppPurchase
{
    [CreateAssetMenu(menuName = "DB/InAppSettings")]
    public class InAppSettings : ScriptableObject
    {
        [SerializeField]
        private CharacterSetting[] _characterDefinitions;

        /// <summary>
        /// Built on the first read of CharacterDefinitions and reused afterwards. Changes to the
        /// array after that read do not appear in this list.
        /// </summary>
        private IEnumerable<ProductInfo> _generatedDefs;

        public IEnumerable<ProductInfo> CharacterDefinitions
        {
            get
            {
                if (_generatedDefs == null)
                {
                    _generatedDefs = GenerateDefs(_characterDefinitions);
                }
                return _generatedDefs;
            }
        }
        
        public IEnumerable<CharacterSetting> CharacterSettings
        {
            get
            {
                return _characterDefinitions;
            }
        }
        /// <summary>
        /// Produces one definition per setting, with order and duplicates kept. Chest settings
        /// become consumable products, and every other type becomes non-consumable.
        /// </summary>
        private IEnumerable<ProductInfo> GenerateDefs(CharacterSetting[] settings)
        {
            var defs = new List<ProductInfo>();
            foreach (var setting in settings)
            {
                if (setting.InAppType == InAppType.Chest)
                {
                    defs.Add(new ProductInfo(setting.StoreId, ProductType.Consumable));
                }
                else
                {
                    defs.Add(new ProductInfo(setting.StoreId, ProductType.NonConsumable));
                }
            }
            return defs;
        }

    }
}
