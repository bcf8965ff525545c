/*
 * Represents one command-line character as a node in a doubly linked list, so each character can
 * classify itself from its neighbours. Quote state is computed lazily and chains back through
 * Previous, so Previous and Next must be linked before any classification property is read. Once
 * read, IsInQuotes is cached and does not follow later relinking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WELDALIO
{
  internal class Token
  {
    readonly char _valueSeparator;
    readonly IEnumerable<char> _switchChars;
    readonly Lazy<bool> _isInQuotes;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Token(char value, char valueSeparator = '=', char[] switchChars = null)
    {
      if (switchChars != null)
      {
        _switchChars = switchChars;
      }
      else
      {
        _switchChars = new char[] {'/', '-'};
      }
      _valueSeparator = valueSeparator;
      Value = value;
      _isInQuotes = new Lazy<bool>(ComputeIsInQuotes);
    }

    public Token Previous {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get; [MethodImpl(MethodImplOptions.NoInlining)]
      set;
    }

    public Token Next {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get; [MethodImpl(MethodImplOptions.NoInlining)]
      set;
    }

    public char Value {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get; [MethodImpl(MethodImplOptions.NoInlining)]
      private set;
    }

    bool IsInQuotes {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _isInQuotes.Value; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    bool ComputeIsInQuotes()
    {
      // With no predecessor, only an opening quote counts as in quotes, so the opening quote
      // itself is inside the quoted run.
      if (Previous == null)
      {
        return Value == '"';
      }
      if (Value == '"')
      {
        if (IsEscapingQuote)
        {
          return Previous.IsInQuotes;
        }
        if (IsEscapedQuote)
        {
          return Previous.IsInQuotes;
        }

        // A plain quote flips the state: in a"b c", the closing quote is not in quotes, so the
        // space inside stays literal.
        return !Previous.IsInQuotes;
      }

      return Previous.IsInQuotes;
    }

    bool IsUnescapedQuote {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (Value != '"')
        {
          return false;
        }
        if (Previous == null)
        {
          return true;
        }
        return !Previous.IsEscapingQuote;
      }
    }

    bool IsEscapingQuote {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (Previous != null && Next != null && Value == '"' &&
            Next.Value == '"')
        {
          // Consecutive quotes alternate, so in x"""" quotes one and three are escaping and two
          // and four escaped, forming two pairs; a first-position quote is never escaping.
          return !Previous.IsEscapingQuote;
        }

        return false;
      }
    }

    bool IsEscapedQuote {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (Previous != null && Value == '"')
        {
          return Previous.IsEscapingQuote;
        }

        return false;
      }
    }

    public bool IsLiteral {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // The second quote of an escape pair passes this test, so a doubled quote yields one
        // literal quote.
        return !IsEscapingQuote && !IsArgumentSeparator && !IsUnescapedQuote;
      }
    }

    public bool IsArgumentSeparator {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Value == ' ' && !IsInQuotes; }
    }

    public bool IsFirstArgumentSeparator {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        // Previous is read unchecked, so this expects a predecessor whenever the token is a
        // separator; it marks only the first space of a run.
        return IsArgumentSeparator && !Previous.IsArgumentSeparator;
      }
    }

    public bool IsSwitchChar {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _switchChars.Any(MatchesValue); }
    }

    public bool IsValueSeparator {
      // The separator counts only outside quotes, so "a=b" keeps its '='.
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return Value == _valueSeparator && !IsInQuotes; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
      return Value.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    bool MatchesValue(char c)
    {
      return c == Value;
    }
  }
}
