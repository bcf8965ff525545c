// STAND-IN: the obfuscator's string table is not part of the source and stays hidden. This class
// answers every id with an empty string; it holds no table and decodes nothing. Code that depends
// on one of these strings behaves as it does with an empty string.
namespace MDKNOLMJIHAOOGKIBPAGIKFJHEMIPPOMFLDL
{
    public static class OBFMIKMJHHLBMPKGNFOFNCICLKNEKPMBHPBE
    {
        public static string DNAHBJHLODABAAGAOBNAGFHGEJPDNLFCAIFG(int id)
        {
            return string.Empty;
        }
    }
}
