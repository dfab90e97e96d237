using System.Collections.Generic;
using System.Text;

/// <summary>
/// Arabic text for a label that draws letters one after another from left to right:
/// fixArabicSymbols gives each letter the form that joins it to its neighbours (the Unicode
/// presentation forms, with the lam-alef ligatures) and turns each line into the order it is seen
/// in; getUnfixed turns such text back into plain letters in reading order, for the mail and SMS
/// composers, which join the letters themselves.
/// </summary>
public class CharSetControl
{
	const char Lam = '\u0644';
	const char Tatweel = '\u0640';

	// How many forms each letter of U+0621-U+063A and U+0641-U+064A has, in the order they follow
	// one another from U+FE80: 1 the hamza (no joining), 2 isolated and final (the letter does not
	// join the next one), 4 isolated, final, initial and medial.
	const string firstLetters = "12222424244444222244444444";
	const string lastLetters = "4444444224";

	// The letter's forms: isolated, final, initial, medial.
	static Dictionary<char, char[]> forms = new Dictionary<char, char[]>();
	static Dictionary<char, char> letters = new Dictionary<char, char>();
	// The lam-alef ligature for each alef (isolated; the final form follows it).
	static Dictionary<char, char> lamAlef = new Dictionary<char, char>();

	static CharSetControl()
	{
		int code = 0xFE80;
		string counts = firstLetters + lastLetters;
		for(int i = 0; i < counts.Length; i++)
		{
			char letter = (char)(i < firstLetters.Length ? 0x0621 + i : 0x0641 + i - firstLetters.Length);
			int count = counts[i] - '0';
			char[] f = new char[4];
			for(int k = 0; k < 4; k++)
				f[k] = (char)(code + (count == 4 ? k : count == 2 ? k % 2 : 0));
			forms[letter] = f;
			for(int k = 0; k < count; k++)
				letters[(char)(code + k)] = letter;
			code += count;
		}
		foreach(char alef in "\u0622\u0623\u0625\u0627")
		{
			lamAlef[alef] = (char)code;
			code += 2;
		}
	}

	public static void fixArabicSymbols(string text, ref string fixedText)
	{
		if(string.IsNullOrEmpty(text))
		{
			fixedText = text;
			return;
		}
		string[] lines = text.Split('\n');
		for(int l = 0; l < lines.Length; l++)
			lines[l] = VisualOrder(Join(lines[l]));
		fixedText = string.Join("\n", lines);
	}

	public static string getUnfixed(string text)
	{
		if(string.IsNullOrEmpty(text))
			return text;
		string[] lines = text.Split('\n');
		for(int l = 0; l < lines.Length; l++)
		{
			StringBuilder plain = new StringBuilder();
			foreach(char c in VisualOrder(lines[l]))
			{
				char alef = Alef(c);
				if(alef != '\0')
					plain.Append(Lam).Append(alef);
				else
					plain.Append(letters.ContainsKey(c) ? letters[c] : c);
			}
			lines[l] = plain.ToString();
		}
		return string.Join("\n", lines);
	}

	static string Join(string line)
	{
		StringBuilder shaped = new StringBuilder();
		for(int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if(!forms.ContainsKey(c))
			{
				shaped.Append(c);
				continue;
			}
			bool joinsPrevious = JoinsNext(Neighbour(line, i, -1)) && Joins(c);
			if(c == Lam && i + 1 < line.Length && lamAlef.ContainsKey(line[i + 1]))
			{
				shaped.Append((char)(lamAlef[line[i + 1]] + (joinsPrevious ? 1 : 0)));
				i++;
				continue;
			}
			bool joinsNext = JoinsNext(c) && Joins(Neighbour(line, i, 1));
			shaped.Append(forms[c][joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0)]);
		}
		return shaped.ToString();
	}

	// The nearest letter on that side, over the vowel marks; '\0' for none.
	static char Neighbour(string line, int i, int step)
	{
		for(i += step; i >= 0 && i < line.Length; i += step)
			if(line[i] < '\u064B' || line[i] > '\u0652')
				return line[i];
		return '\0';
	}

	static bool Joins(char c)
	{
		return c == Tatweel || (forms.ContainsKey(c) && forms[c][1] != forms[c][0]);
	}

	static bool JoinsNext(char c)
	{
		return c == Tatweel || (forms.ContainsKey(c) && forms[c][2] != forms[c][0]);
	}

	static char Alef(char ligature)
	{
		foreach(KeyValuePair<char, char> pair in lamAlef)
			if(ligature == pair.Value || ligature == pair.Value + 1)
				return pair.Key;
		return '\0';
	}

	static bool IsArabicLetter(char c)
	{
		return !char.IsDigit(c) && ((c >= '\u0600' && c <= '\u06FF') || (c >= '\uFE70' && c <= '\uFEFF'));
	}

	static bool IsLeftToRight(char c)
	{
		return char.IsDigit(c) || (char.IsLetter(c) && !IsArabicLetter(c));
	}

	// A line with Arabic letters is reversed, but the runs of other letters and digits in it keep
	// their order; done twice it gives the line back.
	static string VisualOrder(string line)
	{
		bool arabic = false;
		foreach(char c in line)
			arabic |= IsArabicLetter(c);
		if(!arabic)
			return line;
		char[] chars = line.ToCharArray();
		System.Array.Reverse(chars);
		for(int i = 0; i < chars.Length; i++)
		{
			if(!IsLeftToRight(chars[i]))
				continue;
			int end = i;
			for(int j = i; j < chars.Length && !IsArabicLetter(chars[j]); j++)
				if(IsLeftToRight(chars[j]))
					end = j;
			System.Array.Reverse(chars, i, end - i + 1);
			i = end;
		}
		return new string(chars);
	}
}
