/*
 * Quest step data naming the scene interactive zone whose trigger must be entered.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForTriggerEnter : QuestStepData
	{
		public SceneInteractiveObjects InteractiveObjectId;
	}
}
