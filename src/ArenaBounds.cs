using UnityEngine;

/// <summary>
/// Границы боевой арены
/// 
/// АРХИТЕКТУРА:
/// ✅ Автоматический расчёт границ из Orthographic Camera
/// ✅ Удобные методы для работы с позицией
/// </summary>
public static class ArenaBounds
{
    /// <summary>
    /// Минимальные границы из камеры
    /// </summary>
    public static Vector2 GetMinFromCamera()
    {
        // Camera.main must exist; every method here reads it at call time.
        Camera cam = Camera.main;
        Vector2 camPos = cam.transform.position;
        Vector2 halfSize = cam.GetOrthographicBoundsSize();
        // Camera rectangle without the ship inset that IsOutOfBounds and Clamp apply.
        return camPos - halfSize;
    }

    /// <summary>
    /// Максимальные границы из камеры
    /// </summary>
    public static Vector2 GetMaxFromCamera()
    {
        Camera cam = Camera.main;
        Vector2 camPos = cam.transform.position;
        Vector2 halfSize = cam.GetOrthographicBoundsSize();
        return camPos + halfSize;
    }

    /// <summary>
    /// Фиксированные границы (статические свойства)
    /// </summary>
    public static readonly Vector2 Min = new Vector2(-10f, -6f);
    /// <summary>
    /// Min and Max are fixed and ignore camera position and size.
    /// </summary>
    public static readonly Vector2 Max = new Vector2(10f, 6f);

    /// <summary>
    /// Проверить, находится ли точка за пределами границ
    /// </summary>
    public static bool IsOutOfBounds(Vector2 position)
    {
        Camera cam = Camera.main;
        Vector2 camPos = cam.transform.position;
        Vector2 halfSize = cam.GetOrthographicBoundsSize();
        
        // Учитываем половину корабля
        float shipHalfSize = 0.5f;
        
        // True exactly when Clamp would move the point, since both use the same inset bounds.
        return position.x < camPos.x - halfSize.x + shipHalfSize || 
            position.x > camPos.x + halfSize.x - shipHalfSize || 
            position.y < camPos.y - halfSize.y + shipHalfSize || 
            position.y > camPos.y + halfSize.y - shipHalfSize;
    }

    /// <summary>
    /// Clamp позицию в границы
    /// </summary>
    public static Vector2 Clamp(Vector2 position)
    {
        Camera cam = Camera.main;
        Vector2 camPos = cam.transform.position;
        Vector2 halfSize = cam.GetOrthographicBoundsSize();
        
        // Учитываем половину корабля
        float shipHalfSize = 0.5f;
        
        // Example: size 5, aspect 16:9 at the origin gives half extents (8.89, 5), so x clamps to
        // [-8.39, 8.39] and y to [-4.5, 4.5].
        float clampedX = Mathf.Clamp(position.x, 
            camPos.x - halfSize.x + shipHalfSize, 
            camPos.x + halfSize.x - shipHalfSize);
        
        float clampedY = Mathf.Clamp(position.y, 
            camPos.y - halfSize.y + shipHalfSize, 
            camPos.y + halfSize.y - shipHalfSize);
        
        return new Vector2(clampedX, clampedY);
    }
}
