using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace NBOEHNDLKNDFEJGIMDEBCCJLEHCOANAIDNNL
{
  internal partial class ArgumentWindow : System.Windows.Window
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ArgumentWindow(string text)
    {
      RunStartup();
      AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object) this);
      Match match = (Match) MatchPattern((object) text, GetString(18364));
      if (!IsSuccess((object) match))
        return;
      ParseNumber(GetValue(GetGroup(GetGroups((object) match), 1)));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RunStartup() => GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO.DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetString(int id) => MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL.OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE.DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(id);

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object MatchPattern(object input, object pattern) => (object) Regex.Match((string) input, (string) pattern);

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsSuccess(object group) => ((Group) group).Success;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetGroups(object match) => (object) ((Match) match).Groups;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetGroup(object groups, int index) => (object) ((GroupCollection) groups)[index];

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object GetValue(object capture) => (object) ((Capture) capture).Value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static int ParseNumber(object value) => int.Parse((string) value);
  }
}
