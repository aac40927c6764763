using CydeLio.Classes.Database;
using System;
using System.Drawing;
using System.Net.Sockets;
using System.Text;

namespace CydeLio.Global
{
    /// <summary>
    /// Static helpers for search text, images and files sent to the file server. Files go in one
    /// wire frame: the UTF-8 text of the id length in the first 4 bytes, then the id, then the
    /// data.
    /// </summary>
    class FunctionsClass
    {
        /// <summary>
        /// Builds a LIKE pattern: alef forms, ta marbuta and ha each match any one character
        /// through '_', and spaces, quotes and backslashes become '%' wildcards.
        /// </summary>
        public static string StringChange(string theName)
        {

            return theName
            .Replace('ا', '_').Replace('أ', '_').Replace('إ', '_')
            .Replace('ة', '_').Replace('ه', '_')
            .Replace(' ', '%')
            .Replace(@"'", "%")
            .Replace(@"\", "%"); ;
        }
        /// <summary>
        /// Builds a regular-expression pattern in which alef and ha forms match each other. Blank
        /// input becomes "." first, and "." is escaped to "[.]" further down.
        /// </summary>
        public static string StringChangeUsingREGEXP(string theName)
        {
            if (string.IsNullOrWhiteSpace(theName))
                theName = ".";
            // Unifies the letter forms and strips spaces, quotes and brackets. Regex
            // metacharacters are then wrapped in [] so they match literally; '|' and '^' are
            // removed.
            theName = theName
               .Replace('ا', 'ا').Replace('أ', 'ا').Replace('إ', 'ا')
               .Replace('ة', 'ه').Replace('ه', 'ه')
               .Replace(" ", "").Replace("'", "").Replace("(", "").Replace(")", "").Replace("[", "").Replace("]", "")
               .Replace("*", "[*]").Replace("+", "[+]").Replace("-", "[-]").Replace("|", "").Replace(@"\", @"[\\]").Replace("/", "[/]").Replace("=", "[=]").Replace("_", "[_]").Replace(".", "[.]").Replace("&", "[&]").Replace("%", "[%]").Replace("$", "[$]").Replace("#", "[#]").Replace("@", "[@]").Replace("^", "").Replace("!", "[!]");


            // Runs last, so the groups it adds are not escaped by the earlier replacements.
            // Example: "أحمد" becomes "(أ|إ|ا)حمد".
            return theName.Replace("ا", "(أ|إ|ا)").Replace("ه", "(ه|ة)");
        }


        /// <summary>
        /// Always encodes as JPEG, so transparency is lost whatever the source format.
        /// </summary>
        public static byte[] imageToByteArray(Image imageIn)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                imageIn.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Sends the frame for fileIdName followed by the bytes. It returns false on any failure
        /// after connecting; a failed Connect is swallowed, so GetStream then throws and the method
        /// also returns false.
        /// </summary>
        public static bool SendFile__(byte[] dataToSend, string fileIdName)
        {
            var id = fileIdName;
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(GlobalVars.filesHost, Vars.UPLOADPORT);
            }
            catch (Exception)
            {
            }

            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    var idBytes = Encoding.UTF8.GetBytes(id);
                    var data = new byte[4 + idBytes.Length + dataToSend.Length];

                    Encoding.UTF8.GetBytes(idBytes.Length + "").CopyTo(data, 0);
                    idBytes.CopyTo(data, 4);
                    dataToSend.CopyTo(data, 4 + idBytes.Length);
                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                }
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }
    }
}
