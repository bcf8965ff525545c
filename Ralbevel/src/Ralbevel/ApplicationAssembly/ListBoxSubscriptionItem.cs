/*
 * Holds the display data for one subscription list row: text, brush, an ID and four
 * button-visibility flags, plus an ElementId drawn from one static counter shared by every
 * instance.
 */
namespace Ralbevel.ApplicationAssembly
{
    public class ListBoxSubscriptionItem
    {
        public int ElementId { get; set; }

        public static int ElementIdCounter = 1;

        public ListBoxSubscriptionItem()
        {
            // The post-increment gives the first item 1, the next 2, and so on, counting every
            // instance constructed in the process.
            ElementId = ElementIdCounter++;
        }

        public string Text { get; set; }

        public System.Windows.Media.Brush TextColor { get; set; }

        public int ID { get; set; }

        public bool IsButtonOpenVisible { get; set; }

        public bool IsButtonCreateVisible { get; set; }

        public bool IsButtonReactivateVisible { get; set; }
        
        public bool IsButtonCancelVisible { get; set; }
    }
}
