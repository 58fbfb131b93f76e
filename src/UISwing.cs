/*
 * Rocks a UI element like a pendulum: Awake puts its pivot at the top centre, and Update sets its
 * z rotation from a sine of time.
 */
using UnityEngine;

// ============================================
// Скрипт для качания UI ресурса
// ============================================

public class UISwing : MonoBehaviour
{
    [SerializeField] private float swingSpeed = 2f;
    [SerializeField] private float maxAngle = 15f;
    [SerializeField] private Vector3 pivotOffset = new Vector3(0, 1f, 0);
    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        rectTransform.pivot = new Vector2(0.5f, 1f);
    }

    private void Update()
    {
        // Angle swings between -maxAngle and +maxAngle with a period of 2π/swingSpeed seconds,
        // about 3.1 seconds at speed 2.
        float angle = Mathf.Sin(Time.time * swingSpeed) * maxAngle;
        rectTransform.localRotation = Quaternion.Euler(0, 0, angle);
    }
}
