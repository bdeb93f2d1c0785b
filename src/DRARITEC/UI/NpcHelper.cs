/*
 * A scene object that looks up the open window named NpcWindow and, only when it is an NpcWindow,
 * has it show its briefing; otherwise it does nothing.
 */
using DRARITEC.DormeNo.Quest;
using DRARITEC.Loading;
using UnityDI;
using UnityDI.DataContext;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.UI {
	public class NpcHelper : SceneObject
	{
		[Dependency]
		public BaseUiController UiController { get; set; }


		public void ShowBriefing()
		{
			var window = this.UiController.GetOpenedWindowByName("NpcWindow") as NpcWindow;

			if(window != null)
			{
				window.ShowBriefing();
			}
		}
	}
}
