using System.Drawing;
using System.Windows.Forms;
using stdole;

namespace Quabenor.Outlook.AddIn
{
    /// <summary>
    /// Converts an image to the IPictureDisp the ribbon's loadImage callback returns, through AxHost as Ribbon's
    /// PictureConverter does.
    /// </summary>
    internal class ConvertImage : AxHost
    {
        private ConvertImage() : base(string.Empty) { }

        public static IPictureDisp Convert(Image image)
        {
            return (IPictureDisp)GetIPictureDispFromPicture(image);
        }
    }
}
