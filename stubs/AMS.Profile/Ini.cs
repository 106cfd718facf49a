// Stand-in for the AMS.Profile library (Ini, IProfile, IReadOnlyProfile), which no package serves:
// a small working INI reader and writer. Each write goes straight back to the file.
using System.Globalization;

namespace AMS.Profile;

public interface IReadOnlyProfile
{
    string GetValue(string section, string entry, string defaultValue);

    int GetValue(string section, string entry, int defaultValue);
}

public interface IProfile : IReadOnlyProfile
{
    void SetValue(string section, string entry, object value);

    void RemoveSection(string section);
}

public class Ini : IProfile
{
    private readonly string path;

    public Ini(string fileName)
    {
        path = fileName;
    }

    public string GetValue(string section, string entry, string defaultValue)
    {
        List<string> lines = ReadLines();
        int index = FindEntry(lines, section, entry);
        return index < 0 ? defaultValue : lines[index][(lines[index].IndexOf('=') + 1)..].Trim();
    }

    public int GetValue(string section, string entry, int defaultValue)
    {
        return int.TryParse(GetValue(section, entry, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
            ? value
            : defaultValue;
    }

    public void SetValue(string section, string entry, object value)
    {
        List<string> lines = ReadLines();
        string line = entry + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
        int index = FindEntry(lines, section, entry);
        if (index >= 0)
        {
            lines[index] = line;
        }
        else
        {
            int start = FindSection(lines, section);
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            else
            {
                int end = SectionEnd(lines, start);
                while (end > start + 1 && lines[end - 1].Trim().Length == 0)
                    end--;
                lines.Insert(end, line);
            }
        }
        File.WriteAllLines(path, lines);
    }

    public void RemoveSection(string section)
    {
        List<string> lines = ReadLines();
        int start = FindSection(lines, section);
        if (start < 0)
            return;
        lines.RemoveRange(start, SectionEnd(lines, start) - start);
        File.WriteAllLines(path, lines);
    }

    private List<string> ReadLines() => File.Exists(path) ? [.. File.ReadAllLines(path)] : [];

    private static bool IsSection(string line) => line.TrimStart().StartsWith('[');

    private static int FindSection(List<string> lines, string section)
    {
        return lines.FindIndex(x => IsSection(x)
            && string.Equals(x.Trim().TrimStart('[').TrimEnd(']').Trim(), section, StringComparison.OrdinalIgnoreCase));
    }

    private static int SectionEnd(List<string> lines, int start)
    {
        int end = lines.FindIndex(start + 1, IsSection);
        return end < 0 ? lines.Count : end;
    }

    private static int FindEntry(List<string> lines, string section, string entry)
    {
        int start = FindSection(lines, section);
        if (start < 0)
            return -1;
        int end = SectionEnd(lines, start);
        for (int i = start + 1; i < end; i++)
        {
            int eq = lines[i].IndexOf('=');
            if (eq > 0 && !lines[i].TrimStart().StartsWith(';')
                && string.Equals(lines[i][..eq].Trim(), entry, StringComparison.OrdinalIgnoreCase))
                return i;
        }
        return -1;
    }
}
