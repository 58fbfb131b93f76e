/// <summary>
/// Sound categories with explicit integer values, so stored numbers keep their meaning if members
/// are reordered.
/// </summary>
public enum SoundType
{
    PlacePart = 0,
    BrainGame = 1,
    CorrectPart = 2,
    WrongPart = 3
}
