/*
 * Splits a trimmed command line into per-character tokens linked to their neighbours, then groups
 * them into numbered parameters. GetTokens reads one character ahead so each token knows its next
 * character, and GetParameters consumes that sequence lazily, keeping literal tokens and closing a
 * group at a first argument separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Ralbevel.Commandline;

namespace WELDALIO
{
	internal partial class Tokenizer
	{
		private readonly char separator;
		private readonly string text;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Tokenizer(string commandLine, char separatorChar = '=')
		{
			EnsureRuntime();
			InitializeInstance(this);
			separator = separatorChar;
			// A null command line throws here.
			text = commandLine.Trim();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<Token> GetTokens()
		{
			CharEnumerator characters = text.GetEnumerator();
			// An empty or all-whitespace line yields no tokens.
			if (!characters.MoveNext())
			{
				yield break;
			}
			Token previous = null;
			char current = characters.Current;
			while (characters.MoveNext())
			{
				// The lookahead token becomes Next, but it is a separate object from the token
				// yielded on the following step.
				Token next = new Token(characters.Current, separator, null);
				Token token = new Token(current, separator, null);
				token.Previous = previous;
				token.Next = next;
				yield return token;
				previous = token;
				current = next.Value;
			}
			Token last = new Token(current, separator, null);
			last.Previous = previous;
			last.Next = null;
			yield return last;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<Parameter> GetParameters()
		{
			List<Token> tokens = new List<Token>();
			int index = 0;
			foreach (Token token in GetTokens())
			{
				if (token.IsLiteral)
				{
					tokens.Add(token);
				}
				// Empty groups are skipped, so repeated separators neither yield empty parameters
				// nor advance the index.
				if (token.IsFirstArgumentSeparator && tokens.Any())
				{
					yield return new Parameter(tokens, index);
					tokens = new List<Token>();
					index = checked(index + 1);
				}
			}
			// Emits the final group, which has no trailing separator.
			if (tokens.Any())
			{
				yield return new Parameter(tokens, index);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureRuntime()
		{
			GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
		}
	}
}
