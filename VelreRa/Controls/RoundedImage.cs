/*
 * Declares an Image subclass with no members of its own.
 */
using Xamarin.Forms;

namespace VelreRa.Controls {
    public class RoundedImage : Image {
    }
}
