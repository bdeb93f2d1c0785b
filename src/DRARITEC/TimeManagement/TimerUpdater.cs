/*
 * Scene object that survives scene loads and calls the injected IRuntimeTimer's Update once per
 * frame.
 */
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.TimeManagement
{
	public class TimerUpdater : SceneObject
	{
		[Dependency]
		public IRuntimeTimer RunTimeTimer { get; set; }

		public void Start()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void Update()
		{
			RunTimeTimer.Update();
		}
	}
}
