/*
 * One selectable entry, pairing a preview image and a caption with a BusbarType.
 */
using Zenvavan.Meltaria.Tools.Model;
using System.Windows.Media.Imaging;

namespace Zenvavan.Meltaria.Tools.BusbarSet.Model
{
    public class Item
    {
        public BitmapSource Image { get; set; }

        public BusbarType BusbarType { get; set; }

        public string Name { get; set; }
    }
}
