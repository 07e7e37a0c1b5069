using System.Text;

public static class TextWrapper
{
	/// <summary>
	/// Breaks the text into lines of at most lineLength characters, between words (a longer word gets a line of its own).
	/// </summary>
	public static string Wrap(string text, int lineLength)
	{
		StringBuilder wrapped = new StringBuilder();
		int lineStart = 0;
		foreach (string word in text.Split(' '))
		{
			if (wrapped.Length > lineStart && wrapped.Length - lineStart + 1 + word.Length > lineLength)
			{
				wrapped.Append('\n');
				lineStart = wrapped.Length;
			}
			else if (wrapped.Length > lineStart)
			{
				wrapped.Append(' ');
			}
			wrapped.Append(word);
			int newLine = word.LastIndexOf('\n');
			if (newLine >= 0)
			{
				lineStart = wrapped.Length - word.Length + newLine + 1;
			}
		}
		return wrapped.ToString();
	}
}
