/*
 * Asks on start-up for Android storage write permission, then loads the "_Start" scene additively
 * in every outcome. Up to three alerts are shown in the system language, falling back to English.
 * The permission is requested after each of the first two alerts. A denial flagged as permanent
 * skips to the last alert and stores a flag in PlayerPrefs. Once that flag is stored, later
 * launches go straight to the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreloadPermission : MonoBehaviour
{
    /// <summary>
    /// Language checks run Russian, then French, then German, so any other system language gets
    /// English.
    /// </summary>
    public string MessageTitle
        => IsRussian ?
                "Запрос доступа" :
                IsFrench ?
                    "Demande d'autorisation" :
                    IsGerman ?
                        "Erlaubnisanfrage" :
                        "Permission request";
    public string MessageText1
        => IsRussian ?
            "Пожалуйста, дайте разрешение на доступ к памяти устройства. Это позволит сохранять данные на вашем устройстве." :
            IsFrench ?
                "Veuillez accorder l'accès à la mémoire de l'appareil. Cela vous permettra d'enregistrer des données sur votre appareil." :
                IsGerman ?
                    "Bitte gewährt Zugriff auf den Gerätespeicher. Dadurch könnt ihr Daten auf eurem Gerät speichern." :
                    "Please give the permission to access the device memory. This will allow you to save data on your device.";
    public string MessageText2
        => IsRussian ?
            "Игра не может хранить данные без разрешения доступа к памяти устройства." :
            IsFrench ?
                "Le jeu ne peut pas stocker des données sur votre appareil sans votre permission." :
                IsGerman ?
                    "Das Spiel kann ohne eure Erlaubnis keine Daten auf dem Gerät speichern." :
                    "The game cannot store data on your device without permission.";
    public string MessageText3
        => IsRussian ?
            "Без данной функции игра не сможет полноценно функционировать. Разрешение данной функции можно предоставить в настройках приложения" :
            IsFrench ?
                "Le jeu ne peut pas fonctionner correctement sans cette fonctionnalité. Vous pouvez autoriser l'accès à cette fonctionnalité dans les paramètres de l'application" :
                IsGerman ?
                    "Ohne dieses Feature funktioniert das Spiel nicht richtig. In den Anwendungseinstellungen könnt ihr Zugriff auf das Feature gewähren." :
                    "The game cannot fully operate without this feature. You can grant access to the feature in the application settings";
    public string Ok
        => "Ok";

    private bool IsRussian
        => Application.systemLanguage == SystemLanguage.Russian;
    private bool IsFrench
        => Application.systemLanguage == SystemLanguage.French;
    private bool IsGerman
        => Application.systemLanguage == SystemLanguage.German;

    /// <summary>
    /// Asks only when the permission is missing and the stored never-ask flag is not 1.
    /// </summary>
    public void Awake()
    {
        if (!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE)
            && PlayerPrefs.GetInt("NEVER_ASK_PERMISSIONS", 0) != 1)
        {
            var alert = AndroidAlertMain.Instance;
            alert.OkButtonPressed += OnOkButtonPressed1;
            alert.ShowAlertOk(MessageTitle, MessageText1, Ok);
        }
        else
            LoadStartScene();
    }

    /// <summary>
    /// Additive loading keeps this scene loaded alongside the start scene.
    /// </summary>
    private void LoadStartScene()
        => SceneManager.LoadScene("_Start", LoadSceneMode.Additive);

    /// <summary>
    /// Unsubscribes before requesting, so a later alert's OK button does not trigger this handler
    /// again.
    /// </summary>
    private void OnOkButtonPressed1()
    {
        AndroidAlertMain.Instance.OkButtonPressed -= OnOkButtonPressed1;

        UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, LoadStartScene, OnDenied1);
    }

    /// <summary>
    /// A true flag skips the second explanation and retry and goes straight to the final alert.
    /// </summary>
    private void OnDenied1(bool always)
    {
        if (always)
        {
            OnDenied2(true);
            return;
        }

        var alert = AndroidAlertMain.Instance;
        alert.OkButtonPressed += OnOkButtonPressed2;
        alert.ShowAlertOk(MessageTitle, MessageText2, Ok);
    }

    private void OnOkButtonPressed2()
    {
        AndroidAlertMain.Instance.OkButtonPressed -= OnOkButtonPressed2;

        UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, LoadStartScene, OnDenied2);
    }

    /// <summary>
    /// The flag is stored only for a permanent denial. A plain second denial still shows the final
    /// alert, and the next launch asks again.
    /// </summary>
    private void OnDenied2(bool always)
    {
        if (always)
        {
            PlayerPrefs.SetInt("NEVER_ASK_PERMISSIONS", 1);
            PlayerPrefs.Save();
        }

        var alert = AndroidAlertMain.Instance;
        alert.OkButtonPressed += OnOkButtonPressed3;
        alert.ShowAlertOk(MessageTitle, MessageText3, Ok);
    }

    /// <summary>
    /// The start scene loads even without permission; the game carries on without storage access.
    /// </summary>
    private void OnOkButtonPressed3()
    {
        LoadStartScene();
    }
}
