/*
 * Builds one button per random quest from a template, and each button activates the quest whose
 * number it shows. Start clones _buttonPattern under the child grid for i from 1 to the count
 * minus 1, labels each clone with i, and then hides the template. For example, a count of 4 gives
 * buttons 1, 2 and 3.
 */
using DRARITEC.DormeNo.Quest;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.UI
{
	public class RandomQuestsPanel : SceneObject
	{
		[SerializeField] private GameObject _buttonPattern;
		private GridLayoutGroup _grid;

		#region DI

		[Dependency]
		public QuestSystem QuestSystem { get; set; }

		#endregion

		private void Start()
		{
			var nunberOfQuests = QuestSystem.GetNumberOfRandomQuests();
			_grid = GetComponentInChildren<GridLayoutGroup>();
			for (int i = 1; i < nunberOfQuests; i++)
			{
				var randomQuestButton = Instantiate(_buttonPattern);
				randomQuestButton.transform.SetParent(_grid.gameObject.transform);
				randomQuestButton.SetActive(true);
				randomQuestButton.transform.localScale = new Vector3(1,1,1);				
				randomQuestButton.GetComponentInChildren<Text>().text = i.ToString();
				// The number is parsed from the button's Text at click time, so the handler uses
				// whatever label the button holds then.
				randomQuestButton.GetComponentInChildren<Button>().onClick.AddListener(()=>ActivateRandomQuest(int.Parse(randomQuestButton.GetComponentInChildren<Text>().text)));
			}
			
			// The template is hidden only after cloning, so every clone is active.
			_buttonPattern.SetActive(false);
		}

		void ActivateRandomQuest(int questNumber)
		{
			QuestSystem.ActivateRandomQuest(questNumber);
		}


	}
}
