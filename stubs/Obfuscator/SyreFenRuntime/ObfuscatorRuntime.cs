// STAND-IN: the obfuscator's runtime start-up call and the per-instance hooks of the obfuscated
// classes in SyreFen (the other halves of their partial classes). The obfuscator's runtime is not
// part of the source; these are no-ops and do no product work. Compiled into SyreFen (linked by
// Ralbevel/src/SyreFen.csproj), since partial halves must live in the assembly of their class.
namespace GIKFNJHBAJEAMHFHOLFIENCBONEGMKKDOHGO
{
    internal static class DCJGEECJNPHHHAMBFLFCJNJPDHPNEJNNKOCA
    {
        internal static void BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP()
        {
        }
    }
}

namespace UpdateLibrary.Notifiers
{
    partial class NotifierChecker
    {
        static void InitializeInstance(object instance)
        {
        }
    }
}

namespace UpdateLibrary.Web
{
    partial class ActiveFtpWebClient
    {
        static void InitializeInstance(object instance)
        {
        }
    }
}

namespace WELDALIO
{
    partial class Tokenizer
    {
        static void InitializeInstance(object instance)
        {
        }
    }
}

namespace Ralbevel.WebServices
{
    partial class ArgumentWindow
    {
        static void InitializeInstance(object instance)
        {
        }
    }
}
