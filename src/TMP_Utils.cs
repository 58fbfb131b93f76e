/// <summary>
/// Counts the characters a rich-text string displays. Everything from '&lt;' through the next
/// '&gt;' is skipped, and a surrogate pair counts as one. Example: "&lt;b&gt;Hi&lt;/b&gt;" gives 2.
/// Null or empty input returns 0. A stray '&gt;' is never counted, and an unclosed '&lt;' hides the
/// rest of the string.
/// </summary>
public static class TMP_Utils
{
    public static int GetVisibleCharacterCount(string richText)
    {
        if (string.IsNullOrEmpty(richText))
            return 0;

        int visibleCount = 0;
        bool inTag = false;

        for (int i = 0; i < richText.Length; i++)
        {
            char c = richText[i];

            if (c == '<')
            {
                inTag = true;
                continue;
            }

            if (c == '>')
            {
                inTag = false;
                continue;
            }

            if (!inTag)
            {
                if (char.IsHighSurrogate(c) &&
                    i + 1 < richText.Length &&
                    char.IsLowSurrogate(richText[i + 1]))
                {
                    visibleCount++;
                    i++;
                }
                else
                {
                    visibleCount++;
                }
            }
        }

        return visibleCount;
    }
}
