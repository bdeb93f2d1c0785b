/*
 * Drives a Unity test screen for the MRGS SDK. Button handlers call its modules: device, users,
 * metrics, bank, notifications, advertising, support and MyTarget. The SDK answers through the
 * delegate methods this class implements, most of which only write to MRGSLog. Startup waits for
 * user agreement: Awake either runs initMRGS at once or shows the agreement, and
 * onUserHasAcceptedGDPR runs initMRGS later. The advertising buttons stay disabled until load or
 * finish callbacks re-enable them from canShowContent. OnApplicationFocus uses the shared
 * wasMinimized flag to reload ads after the app comes back from the background.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using MRGS;
using MRGS.Android;

public class MasterController : MonoBehaviour, MRGSBankDelegate, MRGSDevice.IMRGSUDIDDelegate, MRGSNotificationManager.IMRGSNotificationDelegate, MRGSAdvertising.MRGSAdvertisingLoadDelegate, MRGSAdvertising.MRGSAdvertisingShowDelegate, MRGSMyComSupport.IMRGSMyComSupportDelegate,MRGSMyTarget.IMRGSMyTargetDelegate,MRGSGDPR.IMRGSGDPRDelegate {

    const string APP_ID = "40";
    const string APP_SECRET = "<APP_SECRET>";

    public Button advertisingBannerButton;
    public Button advertisingVideoButton;
    public Button notificationButton;

    /// <summary>
    /// Set when focus is lost and cleared by initMRGS or by the next focus gain, so ads are
    /// reloaded at most once per return to the foreground.
    /// </summary>
    private bool wasMinimized = false;

    /// <summary>
    /// Metric id sent by OnAddMetricClick.
    /// </summary>
    private static readonly int TEST_CHECKPOINT_METRIC = 24;

    private List<MRGSBankProduct> _bankProducts;
    /// <summary>
    /// Passed to MRGService init as the receiver of server data; its callback ignores the received
    /// JSON.
    /// </summary>
    class LoadServerDataDelegate : IMRGSServerDataDelegate
    {
        public LoadServerDataDelegate() { }
        public void loadServerDataDidFinished(string jsonString)
        {
        }
    }

    void Awake()
    {
        // Keeps this object alive across scene loads, so delegate callbacks registered on it keep
        // a live target.
        DontDestroyOnLoad(this);
        // The delegate is set before the agreement can be shown, so onUserHasAcceptedGDPR and
        // onGDPRError reach this object.
        MRGSGDPR.getInstance().Delegate = this;
        if(MRGSGDPR.getInstance().isUserAgreedWithAgreement()){
            initMRGS();
        }else{
            // No SDK module is initialised on this branch; initialisation waits for
            // onUserHasAcceptedGDPR.
            MRGSGDPR.getInstance().showAgreementFromFile(APP_ID,"mrgsgdpr_custom.html",10);
        }
    }

    private void initMRGS(){  
            // Инициализация MRGService
        MRGService.getInstance().init(new LoadServerDataDelegate(), APP_ID, APP_SECRET);

            // Инициализация Local Notification Manager
        MRGSNotificationManager.getInstance().Delegate = this;
        
        // Инициализация Платежного модуля 
        MRGSBank.getInstance().Delegate = this;

         // Инициализация Рекламного модуля 
        MRGSAdvertising.getBanner().LoadDelegate = this;
        // Banner and video share one load delegate and one show delegate, so onAdvertisingLoaded
        // and onAdvertisingFinished re-check both ad types.
        MRGSAdvertising.getBanner().ShowDelegate = this;
        MRGSAdvertising.getVideo().LoadDelegate = this;
        MRGSAdvertising.getVideo().ShowDelegate = this;
        
        // Отключаем кнопки для рекламы до того, как она не загрузится
        advertisingBannerButton.interactable = false;
        // Buttons are disabled before loading starts; onAdvertisingLoaded then enables each one
        // only if its content can be shown.
        advertisingVideoButton.interactable = false;
        
        // Начинаем закачку рекламного контента с сервера
        MRGSAdvertising.getBanner().loadContent();
        // Loading is asynchronous and must come after the delegates are set above, or the load
        // callbacks would have no receiver.
        MRGSAdvertising.getVideo().loadContent();
        // Cleared so a focus gain right after initialisation does not start a second load.
        wasMinimized = false;
    }

    private void Update() {
    }
    
    /// обработка действий
    /// OpenUDID

    public void onGetDeviceInfo()
    {
        MRGSLog.getInstance().addLog("MRGS Country: " + MRGSDevice.getInstance().GetCountry());
        MRGSLog.getInstance().addLog ("MRGS Model: " + MRGSDevice.getInstance().GetModel());

        // The UDID arrives later through onOpenUDIDReceived, not as a return value.
        MRGSDevice.getInstance().getOpenUDID(this);
        MRGService.getInstance().confirmBonus("12345");
        MRGSMyComSupport myComSupport = MRGSMyComSupport.getInstance();
        myComSupport.Delegate = this;
        myComSupport.Secret = "<SUPPORT_SECRET>";
        // The ticket check reports through onMyComSupportNewTickets or onMyComSupportTicketsError.
        myComSupport.checkTickets();
        // The results of these two queries are delivered through onNotificationsStatus and
        // onNotificationsSettings.
        MRGSNotificationManager.getInstance().areNotificationsEnabled();
        MRGSNotificationManager.getInstance().getNotificationsSettings();
    }

    public void InitMCSocial()
    {
        // Any failure, including a missing Java class on a non-Android build, is caught and logged
        // rather than thrown to the UI.
        try
        {
            AndroidJavaObject currentActivity = MRGSHelper.getCurrentActivity();
            AndroidJavaClass MCSocial = new AndroidJavaClass("com.my.mcsocial.MCSocial");
            MCSocial.CallStatic("init", currentActivity);
            MRGSLog.getInstance().addLog("MCSocial initialized");
        }
        catch (Exception ex)
        {
            MRGSLog.getInstance().addLog(ex.ToString());
        }
    }

    /// Users

    public void RegisterNewUser()
    {

        try
        {
              
            MRGSUsers users = MRGSUsers.getInstance();
            // Stored users are removed first, so repeated clicks register the same id into an
            // emptied list.
            users.removeAllUsers();

            string userId = users.registerUserWithId("12345");
            MRGSLog.getInstance().addLog("MRGS Register user " + userId);
                    
            List<MRGSUsers.MRGSUser>usersArray = users.getAllUsers();
            foreach(MRGSUsers.MRGSUser user in usersArray){
                MRGSLog.getInstance().addLog(user.ToString());
            }

        }catch(Exception ex){
             MRGSLog.getInstance().addLog(ex.ToString());
        }
    }

    public void AuthorizeUser()
    {

        try
        {         
            MRGSUsers users = MRGSUsers.getInstance();   
            List<MRGSUsers.MRGSUser>usersArray = users.getAllUsers();

            // An empty user list is logged and skips authorisation.
            if (usersArray.Count > 0)
            {
                
                // Only the first stored user is tried, which after RegisterNewUser is the user
                // just registered.
                MRGSUsers.MRGSUser user = usersArray[0];
                
                MRGSLog.getInstance().addLog(user.ToString());

                if (users.authorizeUserWithId(user.UserId))
                {
                    
                    MRGSUsers.MRGSUser currentUser = users.getCurrentUser();  
                    bool code = currentUser.UserId.Equals("12345");

                    MRGSLog.getInstance().addLog(currentUser.ToString());
                    MRGSLog.getInstance().addLog("User authorized successfully");
                }else{
                    MRGSLog.getInstance().addLog("User not authorized");
                }

            }else{
                MRGSLog.getInstance().addLog("There is no users to authorized");
            }
        }catch(Exception ex){
             MRGSLog.getInstance().addLog(ex.ToString());
        }
    }
    
    
    /// MRGService

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            // onStart and onStop are paired with focus gain and loss so the service tracks each
            // foreground session.
            MRGService.getInstance().onStart();
            
            // Buttons are disabled on every focus gain; only the ad callbacks turn them back on.
            advertisingBannerButton.interactable = false;
            advertisingVideoButton.interactable = false;
            
            // A reload happens only if focus was lost earlier. For example, a sequence of loss,
            // gain, gain reloads once, because the flag is cleared on the first gain.
            if (wasMinimized)
            {
                wasMinimized = false;
                MRGSAdvertising.getBanner().loadContent();
                MRGSAdvertising.getVideo().loadContent();
            }
        }
        else
        {
            MRGService.getInstance().onStop();
            wasMinimized = true;
        }
    }

    /// MRGSMetrics
    
    public void OnAddMetricClick()
    {
        // Adds metric 24 with a value of 1; the two trailing arguments are passed as 0.
        MRGSMetrics.getInstance().AddMetric(TEST_CHECKPOINT_METRIC, 1, 0, 0);
    }
    
    /// MRGSBank
    
    // удостоверимся, что платёжный модуль в данный момент доступен и его можно использовать
    public void onGetProductsInfo()
    {
        // Every bank call here is guarded by availability; if billing is unavailable, only a log
        // line is written.
        if (MRGSBank.getInstance().isBankAvailable())
        {
            // The delegate is reassigned before each request, so product info returns to
            // onBankProductsInfoLoaded even if another object took the delegate.
            MRGSBank.getInstance().Delegate = this;

            // Each pair is a store SKU and its kind: "cons" for consumable or "subs" for
            // subscription.
            List<KeyValuePair<string, string>> skus = new List<KeyValuePair<string,string>>();
            skus.Add(new KeyValuePair<string, string>("ru.mail.games.mrgservisetest.purchase1", "cons"));
            skus.Add(new KeyValuePair<string, string>("ru.mail.games.mrgservisetest.purchace2", "cons"));
            skus.Add(new KeyValuePair<string, string>("ru.mail.mrgs.subs1", "subs"));
            skus.Add(new KeyValuePair<string, string>("android.test.purchased", "cons"));
            skus.Add(new KeyValuePair<string, string>("android.test.reward", "cons"));
            MRGSBank.getInstance().loadProductsInfo(skus);
        }
        else
        {
            MRGSLog.getInstance().addLog("Billing is not available!!!");
        }
    }
    
    public void reportPayment() {
    string errorResponse = "{\"localizedDescription\":\"14.99$ package\",\"price\":15,\"localizedTitle\":\"14.99$ package\",\"priceLocale\":\"USD\",\"productIdentifier\":\"eu.inn.ageofphoenix.product6\"}";
    string successResponse = "{\"payment\":{\"productIdentifier\":\"eu.inn.ageofphoenix.product6\",\"requestData\":\"{\\\"Store\\\":\\\"AppleAppStore\\\",\\\"TransactionID\\\":\\\"1000000353116913\\\",\\\"Payload\\\":\\\"<RECEIPT_PAYLOAD>\\\"}\",\"quantity\":1,\"applicationUsername\":\"\"},\"transactionIdentifier\":\"1000000353116913\",\"transactionDate\":1510918826.386554,\"transactionReceipt\":\"{\\\"Store\\\":\\\"AppleAppStore\\\",\\\"TransactionID\\\":\\\"1000000353116913\\\",\\\"Payload\\\":\\\"<RECEIPT_PAYLOAD>\\\"}\"}";
    // Sends two JSON strings: the first holds product details, the second holds the payment,
    // transaction id, date and receipt.
    MRGSBank.getInstance().sendPaymentInfo(errorResponse, successResponse);
}

    public void onPurchaseProduct()
    {
        if (MRGSBank.getInstance().isBankAvailable())
        {
            MRGSBank.getInstance().Delegate = this;
            // Consumption is reported to the SDK automatically; the outcome comes back through
            // onBankPurchaseSuccess or onBankPurchaseFailed.
            MRGSBank.getInstance().autoNotifyMRGSAboutConsume(true);
            MRGSBank.getInstance().addPayment("ru.mail.games.mrgservisetest.purchase1", "cons");
        }
        else
        {
            MRGSLog.getInstance().addLog("Billing is not available!!!");
        }
    }

    public void onRestorePurchase()
    {
        MRGSBank.getInstance().restorePurchase();        
    }
    
    public void onIsBillingAvailable()
    {
        if (MRGSBank.getInstance().isBankAvailable())
        {
            MRGSLog.getInstance().addLog("Billing is available");
        }
        else
        {
            MRGSLog.getInstance().addLog("Billing is not available!!!");
        }
    }

    public void onBankProductsInfoLoaded(List<MRGSBankProduct> products){

        MRGSLog.getInstance().addLog("Products loaded from store: ");
        foreach (MRGSBankProduct product in products)
        {
            // Rewarded products get an extra log line before the product itself is logged.
            if (product.Rewarded)
            {
                MRGSLog.getInstance().addLog("This is rewarded product!!!");
            }
            MRGSLog.getInstance().addLog("Product: " + product);  
        }
    }
    

    public void onBankPurchaseSuccess (MRGSBankProduct product){
         MRGSLog.getInstance().addLog("onBankPurchaseSuccess: " + product);    
    }

    public void onBankPurchaseFailed (MRGSBankProduct product, string description){
         MRGSLog.getInstance().addLog("onBankPurchaseFailed: " + product + " error: " + description);
    }
    
    /// MRGSNotificationManager

    public void onAddNewNotification()
    {
        // Current UTC time in whole seconds since the Unix epoch.
        long unixTimestamp = (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        // i takes the values 5, 10, 15, 20 and 25, giving five notifications, each with id i and
        // due i seconds from now. For example, if now is 1000, they are due at 1005 through 1025.
        for (int i = 5; i <= 25; i += 5) 
        {

            var notification = MRGSNotificationManager.MRGSLocalNotification.create(
                   i,//int id
                   "Привет из Unity!",// string text
                   unixTimestamp + i// double time
            );

            // The payload is set explicitly to empty because the receive and click callbacks log
            // it.
            notification.DeveloperPayload = string.Empty;

            MRGSNotificationManager.getInstance().Delegate = this;
            MRGSNotificationManager.getInstance().addLocalNotification(notification);
        }
        
        // The pending list is read back after adding. The button shows the text of the last entry;
        // if the list is empty, the button text stays unchanged.
        List<MRGSNotificationManager.MRGSLocalNotification>notifications = MRGSNotificationManager.getInstance().getLocalNotifications();
        
        foreach (var notification in notifications)
        {
            notificationButton.GetComponentInChildren<Text>().text =  notification.Text;
            MRGSLog.getInstance().addLog("printNotification " + notification.Id + " Time: " + notification.UnixTime + " Payload: " + notification.DeveloperPayload);
        }
    }

    /// MRGSMyComSupport
    
    public void onShowMyComSupportDialog()
    {
        MRGSMyComSupport myComSupport = MRGSMyComSupport.getInstance();
        myComSupport.Delegate = this;
        myComSupport.Secret = "<SUPPORT_SECRET>";
        // Passes an empty JSON object as the extra parameter before the dialog is shown.
        myComSupport.addExtraParam("{}");
        myComSupport.show();
    }

    /// MRGSNotificationManager.IMRGSNotificationDelegate
    
    public void onReceiveNotification(MRGSNotificationManager.MRGSLocalNotification notification)
    {
        MRGSLog.getInstance().addLog("MRGSNotification received: " + notification.DeveloperPayload);
    }
    
    public void onClickNotification(MRGSNotificationManager.MRGSLocalNotification notification)
    {
        MRGSLog.getInstance().addLog("MRGSNotification clicked: " + notification.DeveloperPayload);
    }
    
    public void onNotificationsStatus(bool enabled)
    {
        MRGSLog.getInstance().addLog("MRGSNotification notifications enabled: " + enabled);
    }
    
    public void onNotificationsSettings(MRGSNotificationManager.MRGSNotificationsSettings settings)
    {
        MRGSLog.getInstance().addLog("MRGSNotification notifications settings: " + settings);
    }

    /// MRGSDevice.IMRGSUDIDDelegate

    public void onOpenUDIDReceived(string uuid)
    {
        MRGSLog.getInstance().addLog("MRGS OpenUDID: " + uuid);
    }

    /// MRGSAdvertising delegates

    public void onShowAdvertisingBanner()
    {
        // Called by the banner button, which is enabled only once canShowContent is true.
        MRGSAdvertising.getBanner().showContent(true);
    }
    
    public void onShowAdvertisingVideo()
    {
        MRGSAdvertising.getVideo().showContent(true);
    }
    
    /// <summary>
    /// Fires for banner and video loads alike, so both buttons are refreshed here each time.
    /// </summary>
    public void onAdvertisingLoaded()
    {
        MRGSLog.getInstance().addLog("MRGS onAdvertisingLoaded: ");
        advertisingBannerButton.interactable = MRGSAdvertising.getBanner().canShowContent();
        advertisingVideoButton.interactable = MRGSAdvertising.getVideo().canShowContent();
    }
    
    public void onAdvertisingLoadingError()
    {
        MRGSLog.getInstance().addLog("MRGS onAdvertisingLoadingError: ");
    }
    
    /// <summary>
    /// After an ad closes, content may be used up, so both buttons are refreshed from
    /// canShowContent again.
    /// </summary>
    public void onAdvertisingFinished(bool skipped)
    {
        MRGSLog.getInstance().addLog("MRGS onAdvertisingFinished: " + skipped);
        advertisingBannerButton.interactable = MRGSAdvertising.getBanner().canShowContent();
        advertisingVideoButton.interactable = MRGSAdvertising.getVideo().canShowContent();
    }

    /// MRGSMyComSupport.IMRGSMyComSupportDelegate
    
    public void onMyComSupportDialogClosed()
    {
        MRGSLog.getInstance().addLog("MRGS MyComSupport closed");
    }
    
    public void onMyComSupportError(string error)
    {
        MRGSLog.getInstance().addLog("MRGS MyComSupport closed with error " + error);
    }
    
    public void onMyComSupportNewTickets()
    {
        MRGSLog.getInstance().addLog("MRGS MyComSupport has tickets");
    }
    
    public void onMyComSupportTicketsError(string error)
    {
        MRGSLog.getInstance().addLog("MRGS MyComSupport check error " + error);
    }

    /// MyTarget

    public void onShowMyTarget()
    {
        // The delegate must be set before loading so onMyTargetLoadComplete is called here.
        MRGSMyTarget.getInstance().Delegate = this;
        MRGSMyTarget.getInstance().loadInterstitial();
    }
    
    public void onMyTargetLoadComplete(MRGSMyTarget.MyTargetAdvertisingType type, bool notification)
    {
		MRGSLog.getInstance().addLog("MRGS onMyTargetLoadComplete " + type);
		// Only a full-screen load opens the interstitial; other ad types are just logged.
		if(type == MRGSMyTarget.MyTargetAdvertisingType.FullScreen){
			MRGSMyTarget.getInstance().openInterstitial();
		}
    }
	
    public void onMyTargetViewComplete(MRGSMyTarget.MyTargetAdvertisingType type)
    {
		
    }
	
    public void onMyTargetNoAd(MRGSMyTarget.MyTargetAdvertisingType type)
    {
        MRGSLog.getInstance().addLog("MRGS onMyTargetNoAd " + type);
    }
	
	public void onMyTargetVideoComplete(MRGSMyTarget.MyTargetAdvertisingType type)
    {
		
    }

    public void onUserHasAcceptedGDPR(bool withAdvertising){
        // Finishes the initialisation deferred by Awake; the withAdvertising flag is not used.
        initMRGS();
    }

    public void onGDPRError(){
        // If the agreement step fails, the app quits instead of running without the SDK
        // initialised.
        Application.Quit();
    }
}
