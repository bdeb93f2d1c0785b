/*
 * Quest step data naming the world interactive object whose trigger exit completes the step.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.Quest
{
	public class WaitForTriggerExit : QuestStepData
	{
		public WorldInteractiveObjectTypes WorldObjectId;
	}
}
