/*
 * Keeps an object drifting around its starting local position with DOTween. Start records that
 * position and calls Move, and each tween's OnComplete calls Move again, so the motion never
 * stops. Each target adds a random offset of up to _range to the current x and y. The result is
 * clamped to a square of half-width _range around the start. For example, with range 10, a start
 * at 0 and a current x of 8, an offset of 7 gives 15, which is clamped to 10.
 */
using DG.Tweening;
using UnityEngine;

namespace DRARITEC.DormeNo
{
	public class RandomMoveAround : MonoBehaviour
	{
		[SerializeField] private float _range = 10f;
		/// <summary>
		/// Stored as a Vector2, so only x and y of the start are kept.
		/// </summary>
		private Vector2 _initialPosition;

		private void Start()
		{
			_initialPosition = transform.localPosition;
			Move();
		}

		private void OnDrawGizmos()
		{
			Gizmos.DrawWireSphere(_initialPosition, _range);
		}

		private void Move()
		{
			//вычисляем рандом
			var x = Random.Range(-_range, _range);
			var y = Random.Range(-_range, _range);

			//Устанавливаем новые положения для перемещения
			var targetPositionX = transform.localPosition.x + x;
			var targetPositionY = transform.localPosition.y + y;

			//ограничивает его значение указанным минимумом и максимумом
			targetPositionX = Mathf.Clamp(targetPositionX, _initialPosition.x - _range, _initialPosition.x + _range);
			targetPositionY = Mathf.Clamp(targetPositionY, _initialPosition.y - _range, _initialPosition.y + _range);

			var endPos = new Vector3(targetPositionX, targetPositionY);
			// Random.Range with int arguments excludes the upper bound, so each move lasts 2, 3 or
			// 4 seconds.
			transform
				.DOLocalMove(endPos, Random.Range(2, 5))
				.SetEase(Ease.InOutSine)
				.OnComplete(Move);
		}
	}
}
