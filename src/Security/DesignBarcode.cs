using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace Security
{
    /// <summary>
    /// Draws a Code 128 barcode of a text, with the text under the bars, drawn by ZXing.Net.
    /// </summary>
    public class DesignBarcode
    {
        public Bitmap Create(int width, int height, int fontSize, string code)
        {
            BarcodeWriter writer = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 10 },
                Renderer = new BitmapRenderer { TextFont = new Font(FontFamily.GenericSansSerif, fontSize) }
            };
            return writer.Write(code);
        }
    }
}

namespace WebSecuriity.Bar
{
    /// <summary>
    /// The barcode drawer GlobalMethods names; it draws as Security.DesignBarcode.
    /// </summary>
    public class MyBarcode : Security.DesignBarcode
    {
    }
}
