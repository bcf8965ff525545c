/*
 * Declares an updater class whose only member is an empty parameterless constructor.
 */
namespace Ralbevel.ApplicationAssembly
{
    public class ProfilesUpdater
    {
        public ProfilesUpdater()
        {
        }
    }
}
