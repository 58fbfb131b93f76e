using UnityEngine;
using DG.Tweening;

/// <summary>
/// Обеспечивает плавное движение объекта через DOTween.
/// </summary>
public class FloatingObject : MonoBehaviour
{
	private Vector3 _startPos;
	private Vector3 _targetPos;
	private float _speed;
	private float _verticalAmplitude;
	private float _verticalFrequency;
	
	private Tween _moveTween;
	private Sequence _floatSequence;

	/// <summary>
	/// Инициализирует параметры движения.
	/// </summary>
	public void Initialize(Vector3 targetPos, float speed, float verticalAmplitude, float verticalFrequency)
	{
		_startPos = transform.position;
		_targetPos = targetPos;
		// Speed is floored at 0.1 to keep the duration finite.
		_speed = Mathf.Max(speed, 0.1f);
		_verticalAmplitude = verticalAmplitude;
		// Frequency is floored at 0.1 so the period stays at most 10 seconds.
		_verticalFrequency = Mathf.Max(verticalFrequency, 0.1f);
		Debug.Log($"[FloatingObject] Старт: {_startPos} → Цель: {_targetPos}, Скорость: {_speed}");
		StartMovement();
	}

	private void StartMovement()
	{
		// Горизонтальное движение
		float distance = Vector3.Distance(_startPos, _targetPos);
		// Duration derives from speed, e.g. a 10-unit trip at speed 2 lasts 5 seconds.
		float duration = distance / _speed;
		Debug.Log($"[FloatingObject] Дистанция: {distance:F2}, Длительность: {duration:F2} сек");
		
		_moveTween = transform.DOMove(_targetPos, duration)
			.SetEase(Ease.Linear)
			.SetUpdate(UpdateType.Normal, true)
			.OnComplete(() => {
				Debug.Log("[FloatingObject] Достиг цели, уничтожаюсь");
				// Reaching the target destroys the object, which in turn kills the bob loop in
				// OnDestroy.
				Destroy(gameObject);
			});

		// Вертикальная плавучесть (Yo-yo)
		if (_verticalAmplitude > 0.01f)
		{
			// Each Y move takes period/2, so one up-down cycle lasts 1/frequency, e.g.
			// frequency 0.5 gives a 2-second cycle.
			float period = 1f / _verticalFrequency;
			Vector3 currentPos = transform.position;

			// These DOMoveY tweens run alongside the horizontal DOMove on the same transform and
			// overwrite Y around the recorded start height.
			_floatSequence = DOTween.Sequence()
				.Append(transform.DOMoveY(currentPos.y + _verticalAmplitude, period * 0.5f).SetEase(Ease.InOutSine))
				.Append(transform.DOMoveY(currentPos.y - _verticalAmplitude, period * 0.5f).SetEase(Ease.InOutSine))
				.SetLoops(-1)
				.SetUpdate(UpdateType.Normal, true);
		}
	}

	private void OnDestroy()
	{
		_moveTween?.Kill();
		_floatSequence?.Kill();
	}
}
