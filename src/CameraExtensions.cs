using UnityEngine;

/// <summary>
/// Методы расширения для Camera
/// </summary>
public static class CameraExtensions
{
    /// <summary>
    /// Получить половинный размер ортографической камеры (halfWidth, halfHeight)
    /// </summary>
    public static Vector2 GetOrthographicBoundsSize(this Camera cam)
    {
        // Половина ширины = orthographicSize * aspect
        float halfSize = cam.orthographicSize;
        // Half extents in world units. Example: orthographicSize 5 and aspect 1.6 give (8, 5).
        return new Vector2(halfSize * cam.aspect, halfSize);
    }
}
