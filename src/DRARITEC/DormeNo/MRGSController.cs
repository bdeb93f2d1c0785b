/*
 * A MonoBehaviour that persists across scenes and starts the MRGS SDK on Awake, reports each
 * successful purchase to MRGSBank, and passes focus changes on as onStart or onStop. After init it
 * asks for the device's OpenUDID. The callback registers that id as a user if no user has it, then
 * authorizes it.
 */
using MRGS;
using UnityEngine;
using UnityDI;
using DRARITEC.IAP;
using DRARITEC.TimeManagement;

namespace DRARITEC.DormeNo
{
    public class MRGSController : MonoBehaviour, MRGSDevice.IMRGSUDIDDelegate
    {
        private const string APP_ID = "YOUR_MRGS_APP_ID";
        private const string APP_SECRET = "YOUR_MRGS_APP_SECRET";

        private void Awake()
        {
            // Keeping this object alive across scene loads keeps the purchase subscription and
            // focus forwarding active for the whole session.
            DontDestroyOnLoad(this);
            IAPManager.Instance.PurchaseSucceeded += OnPurchaseSucceeded;
            MRGService.getInstance().init(new LoadServerDataDelegate(), APP_ID, APP_SECRET);
            Debug.Log("MRGS calling getOpenUDID()");
            MRGSDevice.getInstance().getOpenUDID(this);
        }

        /// <summary>
        /// Searches the user list for the id one entry at a time. Any exception is logged and not
        /// rethrown.
        /// </summary>
        public void onOpenUDIDReceived(string uuid)
        {
            try {
            Debug.Log("MRGS OpenUDID: " + uuid);
            System.Collections.Generic.List<MRGSUsers.MRGSUser> _allUsers = MRGSUsers.getInstance().getAllUsers();
            bool _isFind = false;
            foreach (var user in _allUsers) {
                if (user.UserId == uuid) {
                    _isFind = true; 
                    Debug.Log("MRGS user registered");
                    break;
                }
            }

            if (!_isFind) {
                Debug.Log("MRGS registering user ");
                MRGSUsers.getInstance().registerUserWithId(uuid);
            }
            Debug.Log("MRGS authorizing user");
            if (MRGSUsers.getInstance().authorizeUserWithId(uuid)) {
                Debug.Log("MRGS user authorized successfully");
            } else {
                Debug.Log("MRGS user not authorized");
            }
        } 
        catch (System.Exception e) {
            Debug.Log(e.ToString());
        }
        }

        /// <summary>
        /// Forwards the product's two MRGS parameters unchanged.
        /// </summary>
        private void OnPurchaseSucceeded(IProduct product)
        {
            Debug.Log(string.Format("MRGS MRGSBank.sendPaymentInfo():\nparam1: {0}\nparam2: {1}", product.MRGSParam1, product.MRGSParam2));
            MRGSBank.getInstance().sendPaymentInfo(product.MRGSParam1, product.MRGSParam2);
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                MRGService.getInstance().onStart();
            }
            else
            {
                MRGService.getInstance().onStop();
            }
        }

        /// <summary>
        /// Server data is received but ignored.
        /// </summary>
        class LoadServerDataDelegate : IMRGSServerDataDelegate
        {
            public void loadServerDataDidFinished(string jsonString)
            {
            }
        }
    }
}
