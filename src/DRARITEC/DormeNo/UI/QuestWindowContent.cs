/*
 * Holds the quest content shown inside the NPC window. Init passes a localisation key to the
 * attached LocalisationText. PlaySound stops the QuestVoices bus, starts two voice clips and
 * returns a subject that NpcWindow waits on before hiding its briefing.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.DormeNo.UI
{
    public class QuestWindowContent : MonoBehaviour
    {
        public AudioClip Sound;
        public Text Text;
        public LocalisationText TextLocalisation;

        public void Init(string localizationKey)
        {
            if (TextLocalisation != null)
            {
                TextLocalisation.Key = localizationKey;
            }
        }

        public Subject<Unit> PlaySound()
        {
            var subj = new Subject<Unit>();
            subj.AddTo(this);
            DarkTonic.MasterAudio.MasterAudio.StopBus("QuestVoices");
            DarkTonic.MasterAudio.MasterAudio.PlaySound2DAndForget("Vo_Missiya", 1, 1, 0, null, null, false, false);
            DarkTonic.MasterAudio.MasterAudio.PlaySound2DAndForget("Vo_Norvezhcy_Missiya", 1, 1, .5f, null, null, false, false);
            // The subject never emits values and only completes, ten seconds after the call,
            // whatever the clips' length. AddTo(this) ties both the subject and the timer to this
            // component's lifetime.
            var disp = Observable.Timer(TimeSpan.FromSeconds(10)).Subscribe(_ => { subj.OnCompleted(); }).AddTo(this);

            return subj;
        }
    }
}
