using System;
using UnityEngine;

/// <summary>
/// Визуал стрелки заряжаемой пули: цвет + мигание.
///
/// Поля:
/// - sprite: Sprite — спрайт стрелки
/// - color: Color — цвет, по умолчанию красный
/// - scale: float — масштаб стрелки, по умолчанию 1
/// - animationSpeed: float — скорость мигания, по умолчанию 5
/// - pulseAmplitude: float — амплитуда мигания, по умолчанию 0.2
/// - distanceFromCenter: float — расстояние от центра игрока, по умолчанию 1.2
/// </summary>
[Serializable]
public class TagChargeArrow : EntityComponentDefinition
{
    public Sprite sprite;
    /// <summary>
    /// Field initializers give the defaults listed above; values serialized with an entity replace
    /// them.
    /// </summary>
    public Color color = Color.red;
    public float scale = 1.0f;
    public float animationSpeed = 5f;
    public float pulseAmplitude = 0.2f;
    public float distanceFromCenter = 1.2f;
}
