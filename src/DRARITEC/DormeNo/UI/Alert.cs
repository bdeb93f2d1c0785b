/*
 * Plain window whose Init puts the given message into its text label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.UI
{
	public class Alert : DRARITEC.UI.Window
	{
		[SerializeField] private Text _message;

		public void Init(string message)
		{
			_message.text = message;
		}
	}
}
