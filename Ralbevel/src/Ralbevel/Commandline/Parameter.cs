/*
 * One argument of a command line, built from the tokens of the WELDALIO tokenizer (quotes already
 * taken out). An argument that starts with a switch character ('/' or '-') is a switch: its Key is
 * the text up to the first value separator ('=') outside quotes and its Value the rest (null when
 * there is no separator), e.g. -log="C:\My Logs\a.log" gives Key "log", Value "C:\My Logs\a.log".
 * Any other argument has no Key and is all Value.
 */
using System.Collections.Generic;
using System.Linq;
using WELDALIO;

namespace Ralbevel.Commandline
{
    public class Parameter
    {
        internal Parameter(List<Token> tokens, int index)
        {
            Index = index;
            if (tokens.Count > 0 && tokens[0].IsSwitchChar)
            {
                int separator = tokens.FindIndex(1, t => t.IsValueSeparator);
                Key = Text(tokens.Skip(1).Take((separator < 0 ? tokens.Count : separator) - 1));
                Value = separator < 0 ? null : Text(tokens.Skip(separator + 1));
            }
            else
            {
                Value = Text(tokens);
            }
        }

        /// <summary>
        /// The position on the command line (0 is the program when the whole command line is parsed).
        /// </summary>
        public int Index { get; private set; }

        public string Key { get; private set; }

        public string Value { get; private set; }

        private static string Text(IEnumerable<Token> tokens)
        {
            return new string(tokens.Select(t => t.Value).ToArray());
        }
    }
}
