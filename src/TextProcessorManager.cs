/*
 * Formats plain-text markup line by line. A line wrapped in == becomes a header, one wrapped in
 * single = becomes a sub-header, and any other becomes normal text, each put into its template at
 * $text. Blank lines stay empty, and the lines are joined again with '\n'.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class TextProcessorManager : Singleton<TextProcessorManager>
{
    protected TextProcessorManager() { }

    private readonly Regex _headerRegex = new Regex("==(.+?)==");
    private readonly Regex _subHeaderRegex = new Regex("=(.+?)=");

    public string ProcessText(string input, string headerTemplate, string subHeaderTemplate, string normalTemplate)
    {
        var lines = input.Split('\n');
        var formattedLines = new List<string>();

        foreach (string originalLine in lines)
        {
            // Trimming also drops the '\r' that Windows line endings leave after splitting on
            // '\n'.
            string processedLine = originalLine.Trim();

            if (string.IsNullOrEmpty(processedLine))
            {
                formattedLines.Add(string.Empty);
            }
            else if (_headerRegex.IsMatch(processedLine))
            {
                // This branch is tested before the sub-header one because "=(.+?)=" also matches
                // "==Team==", capturing "=Team". Only the text between the first pair of markers
                // is kept, so "==Art== extra" gives "Art".
                var text = _headerRegex.Match(processedLine).Groups[1].Value.Trim();
                formattedLines.Add(headerTemplate.Replace("$text", text));
            }
            else if (_subHeaderRegex.IsMatch(processedLine))
            {
                var text = _subHeaderRegex.Match(processedLine).Groups[1].Value.Trim();
                formattedLines.Add(subHeaderTemplate.Replace("$text", text));
            }
            else
            {
                formattedLines.Add(normalTemplate.Replace("$text", processedLine));
            }
        }

        return string.Join("\n", formattedLines.ToArray());
    }
}
