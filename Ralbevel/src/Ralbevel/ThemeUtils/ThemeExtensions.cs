/*
 * Gives a dialog or control the application's theme: the dictionaries merged into the
 * application's resources are merged into the given dictionary as well. A dialog owned by a native
 * window may run with no WPF Application; it then keeps its own look.
 */
using System.Windows;

namespace Ralbevel.ThemeUtils
{
    public static class ThemeExtensions
    {
        public static void MergeThemeFromApplication(this ResourceDictionary target)
        {
            if (target == null || Application.Current == null)
            {
                return;
            }

            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
            {
                if (!target.MergedDictionaries.Contains(dictionary))
                {
                    target.MergedDictionaries.Add(dictionary);
                }
            }
        }
    }
}
