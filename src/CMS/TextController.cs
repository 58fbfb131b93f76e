namespace CMS
{
    /// <summary>
    /// Shared text service that G holds; nothing calls into it yet.
    /// </summary>
    public class TextController
    {
    }
}
