/*
 * Maps each IP2INTERPOLATIONS value to a lower-case, hyphenated token string. The method is a
 * plain static method, not an extension method, so it takes the value as an ordinary argument.
 */
namespace IP2ViewModel
{
    static class IP2InterpolationsExtensions
    {
        public static string GetInterpolationCommand(IP2INTERPOLATIONS interpolation)
        {
            switch (interpolation)
            {
                case IP2INTERPOLATIONS.NEAREST: return "nearest";
                case IP2INTERPOLATIONS.LINEAR: return "linear";
                case IP2INTERPOLATIONS.CUBIC2P_BSPLINE: return "cubic2p-bspline";
                case IP2INTERPOLATIONS.CUBIC2P_CATMULLROM: return "cubic2p-catmullrom";
                case IP2INTERPOLATIONS.CUBIC2P_B05C03: return "cubic2p-b05c03";
                case IP2INTERPOLATIONS.LANCZOS: return "lanczos";
                case IP2INTERPOLATIONS.LANCZOS_SMOOTH: return "lanczos-smooth";
                case IP2INTERPOLATIONS.LANCZOS_ANTIALIAS: return "lanczos-antialias";
                // Values without a case return null rather than a default token.
                default:
                    return null;
            }            
        }
    }
}
