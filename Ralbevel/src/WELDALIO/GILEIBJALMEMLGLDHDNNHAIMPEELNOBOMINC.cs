using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Ralbevel.Commandline;
using KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ = WELDALIO.Token;

namespace WELDALIO
{
	internal partial class GILEIBJALMEMLGLDHDNNHAIMPEELNOBOMINC
	{
		private readonly char separator;
		private readonly string text;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GILEIBJALMEMLGLDHDNNHAIMPEELNOBOMINC(string commandLine, char separatorChar = '=')
		{
			EnsureRuntime();
			AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(this);
			separator = separatorChar;
			text = commandLine.Trim();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ> GetTokens()
		{
			CharEnumerator characters = text.GetEnumerator();
			if (!characters.MoveNext())
			{
				yield break;
			}
			KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ previous = null;
			char current = characters.Current;
			while (characters.MoveNext())
			{
				KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ next = new KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ(characters.Current, separator, null);
				KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ token = new KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ(current, separator, null);
				token.Previous = previous;
				token.Next = next;
				yield return token;
				previous = token;
				current = next.Value;
			}
			KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ last = new KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ(current, separator, null);
			last.Previous = previous;
			last.Next = null;
			yield return last;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<Parameter> JLMBIKDFIKFBLCAGPAMALBKDKNOBGDIIOGFD()
		{
			List<KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ> tokens = new List<KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ>();
			int index = 0;
			foreach (KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ token in GetTokens())
			{
				if (token.IsLiteral)
				{
					tokens.Add(token);
				}
				if (token.IsFirstArgumentSeparator && tokens.Any())
				{
					yield return new Parameter(tokens, index);
					tokens = new List<KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ>();
					index = checked(index + 1);
				}
			}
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
