/*
 * A WPF window's constructor runs a startup routine and initializes the window. It then matches
 * the given text against a pattern fetched by numeric id and, on a match, parses the first capture
 * group as an int. Small static helpers take and return object and wrap each regex, lookup and
 * parse step.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Ralbevel.WebServices
{
  internal partial class ArgumentWindow : System.Windows.Window
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ArgumentWindow(string text)
    {
      RunStartup();
      InitializeInstance(this);
      // The pattern comes from GetString by id; when the text does not match, the constructor
      // returns without parsing.
      Match match = (Match) MatchPattern(text, GetString(18364));
      if (!IsSuccess(match))
        return;
      // Group 1 is the first parenthesized capture; int.Parse throws on non-digit text or values
      // beyond the int range, e.g. "3000000000".
      ParseNumber(GetValue(GetGroup(GetGroups(match), 1)));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RunStartup() => GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetString(int id) => MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL.OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE.DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(id);

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object MatchPattern(object input, object pattern) => Regex.Match((string) input, (string) pattern);

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsSuccess(object group) => ((Group) group).Success;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetGroups(object match) => ((Match) match).Groups;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetGroup(object groups, int index) => ((GroupCollection) groups)[index];

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetValue(object capture) => ((Capture) capture).Value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static int ParseNumber(object value) => int.Parse((string) value);
  }
}
