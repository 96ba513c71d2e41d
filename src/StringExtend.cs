public static class StringExtend
{
    /// <summary>
    /// The number of lines the text shows: one per line break, plus the last line unless the text
    /// ends with a break; 0 for empty text.
    /// </summary>
    public static int LineCountToShow(this string _text)
    {
        if (string.IsNullOrEmpty(_text))
        {
            return 0;
        }
        int count = 0;
        foreach (char c in _text)
        {
            if (c == '\n')
            {
                count++;
            }
        }
        return _text[_text.Length - 1] == '\n' ? count : count + 1;
    }
}
