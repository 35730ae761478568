using System.Web;

namespace Zendador.FlashCards.Website.Utilities
{
    /// <summary>
    /// Provides one or more extension methods to the 
    /// <see cref="T:System.Web.HttpPostedFileBase"/> class.
    /// </summary>
    public static class HttpPostedFileExtensions
    {
        /// <summary>
        /// Loads the <see cref="T:System.Web.HttpPostedFileBase"/>'s bytes
        /// into a new array.
        /// </summary>
        /// <param name="file">
        /// The implicit <see cref="T:System.Web.HttpPostedFileBase"/> instance.
        /// </param>
        /// <returns>
        /// The new array of the bytes.
        /// </returns>
        public static byte[] GetFileBytes(this HttpPostedFileBase file)
        {
            // The array is sized from the stream length, so the stream must support Length.
            var data = new byte[file.InputStream.Length];
            // A single Read may return fewer bytes than requested; its return value is not
            // checked, so the rest of the array would stay zero.
            file.InputStream.Read(
                data,
                0,
                (int)file.InputStream.Length);
            return data;
        }
    }
}
