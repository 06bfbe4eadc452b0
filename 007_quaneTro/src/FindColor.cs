/*
 * Pairs a display title with a color string; ToString returns the title, so any list showing these
 * objects displays the title.
 */
using System.Drawing;

namespace quaneTro
{
    public class FindColor
    {
        public string Title = "" ;
        public string Color = "";

        public FindColor(string title,string color)
        {
            this.Title = title;
            this.Color = color;
        }

        public override string ToString()
        {
            return this.Title;
        }
    }
}
