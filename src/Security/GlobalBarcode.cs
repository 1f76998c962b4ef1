/*
 * Renders a code string as a barcode or QR code image and saves it as a JPEG under
 * Code/Barcode{Type}/{code}/ or Code/QRCode{Type}/{code}/ in the current request's mapped folder.
 * Both public methods first use IsInsideFolder to check that the built file path stays inside its
 * type folder. They then draw a bitmap, pass it through an in-memory PNG, create the target folder
 * when it is missing and save the file. They depend on HttpContext.Current, so they work only
 * during a web request, and they report every outcome as a bool instead of throwing.
 */
using System;
using System.Web.UI.WebControls;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Web;
using QRCoder;
using Image = System.Web.UI.WebControls.Image;
using System.Web.UI;

namespace Security
{
    public class GlobalBarcode
    {
        /// <summary>
        /// This will generate the barcode image by using DesignBarcode.cs,which will save the designed image 
        /// into perticular folder,this function can be consume only post successfully operation of the 
        /// form , this is time taking function.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public static bool barcode(string name,string Type)
        {
            try
            {
                string code = name;
                // The code is used as both a folder name and a file name, so a value such as
                // ..\other could resolve outside Code/Barcode{Type}/. The check compares fully
                // resolved paths and stops before anything is drawn or written.
                if (!IsInsideFolder(HttpContext.Current.Server.MapPath("Code/Barcode" + Type + "/"), HttpContext.Current.Server.MapPath("Code/Barcode" + Type + "/" + code + "/") + code + ".Jpeg"))
                    return false;
                DesignBarcode GenBarcode = new DesignBarcode();
                using (Bitmap CurImg = GenBarcode.Create(1000, 100, 15, code))
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        CurImg.Save(memStream, ImageFormat.Png);
                        // Rewinding to position 0 lets Image.FromStream read the PNG from its
                        // first byte. The stream stays open while CurrImage is saved, which GDI+
                        // images loaded from a stream need.
                        memStream.Position = 0;
                        byte[] base64array = memStream.ToArray();
                       
                        System.Drawing.Image CurrImage = System.Drawing.Image.FromStream(memStream);

                        bool exists = System.IO.Directory.Exists(HttpContext.Current.Server.MapPath("Code/Barcode" + Type + "/" + code + "/"));
                        // Saving into a folder that does not exist throws, so the per-code folder
                        // is created first; CreateDirectory also makes any missing parent folders.
                        if (!exists)
                            System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath("Code/Barcode" + Type + "/" + code + "/"));
                        CurrImage.Save(HttpContext.Current.Server.MapPath("Code/Barcode"+Type+"/" + code + "/") + code + ".Jpeg", ImageFormat.Jpeg);
                        
                    }
                }
                // If the Nevigation session entry is missing, ToString throws here and the method
                // returns false even though the JPEG was already written.
                string link = HttpContext.Current.Session["Nevigation"].ToString() + "Code/Barcode"+Type+"/" + code + "/" + code + ".Jpeg";
                string path = HttpContext.Current.Server.MapPath("Code/Barcode" + Type + "/" + code + "/") + code + ".Jpeg";
                return true;
            }
            catch (Exception ex) {
                
                // Any failure, from path mapping to drawing or saving, is swallowed and reported
                // only as false.
                return false;
            }
        }

        /// <summary>
        /// This function is used to generate QRCode from QRCoder API from APPCodE
        /// </summary>
        /// <param name="name"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public static bool qrcode(string name, string Type)
        {
            try
            {
                string code = name;
                if (!IsInsideFolder(HttpContext.Current.Server.MapPath("Code/QRCode" + Type + "/"), HttpContext.Current.Server.MapPath("Code/QRCode" + Type + "/" + code + "/") + code + ".Jpeg"))
                    return false;

                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                // ECC level Q lets a reader recover roughly a quarter of damaged modules.
                // GetGraphic(20) draws each module 20 pixels square, so the bitmap grows with the
                // length of the code.
                QRCode qrCode = new QRCode(qrGenerator.CreateQrCode(code, QRCodeGenerator.ECCLevel.Q));
                Image QRcode = new Image();
                QRcode.Height = Unit.Pixel(1000);
                QRcode.Width = Unit.Pixel(100);
                using (Bitmap CurImg = qrCode.GetGraphic(20))
                {
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        CurImg.Save(memStream, ImageFormat.Png);
                        memStream.Position = 0;
                        byte[] base64array = memStream.ToArray();
                        System.Drawing.Image CurrImage = System.Drawing.Image.FromStream(memStream);

                      

                        bool exists = System.IO.Directory.Exists(HttpContext.Current.Server.MapPath("Code/QRCode" + Type + "/" + code + "/"));
                        if (!exists)
                            System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath("Code/QRCode" + Type + "/" + code + "/"));
                        CurrImage.Save(HttpContext.Current.Server.MapPath("Code/QRCode" + Type + "/" + code + "/") + code + ".Jpeg", ImageFormat.Jpeg);

                     
                        QRcode.ImageUrl = "data:image/png;base64," + Convert.ToBase64String(base64array);
                    }
                }
                string link = HttpContext.Current.Session["Nevigation"].ToString() + "Code/QRCode" + Type + "/" + code + "/" + code + ".Jpeg";
                string path = HttpContext.Current.Server.MapPath("Code/QRCode" + Type + "/" + code + "/") + code + ".Jpeg";
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when filePath, once fully resolved, starts with folder plus a trailing
        /// separator. The separator stops a sibling path such as Code\BarcodeAB\x.Jpeg from passing
        /// for folder Code\BarcodeA, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            string baseFolder = Path.GetFullPath(folder);
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFolder += Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }
    }

  
}
