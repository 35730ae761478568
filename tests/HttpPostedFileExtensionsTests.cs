/*
 * Checks that GetFileBytes returns exactly the bytes in a posted file's InputStream, through a
 * minimal HttpPostedFileBase that overrides only InputStream and serves it from a MemoryStream.
 */
using System.IO;
using System.Linq;
using System.Web;
using Xunit;
using Zendador.FlashCards.Website.Utilities;

namespace Zendador.FlashCards.Website.Tests
{
    public class HttpPostedFileExtensionsTests
    {
        private class PostedFile : HttpPostedFileBase
        {
            private readonly Stream stream;

            public PostedFile(byte[] bytes)
            {
                stream = new MemoryStream(bytes);
            }

            public override Stream InputStream
            {
                get { return stream; }
            }
        }

        [Fact]
        public void GetFileBytesReturnsTheBytesOfTheStream()
        {
            // The (byte) cast wraps, so 255 gives 255, 256 gives 0 and 300 gives 44; the 300000
            // values repeat every 256 bytes.
            var bytes = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            Assert.Equal(bytes, new PostedFile(bytes).GetFileBytes());
        }
    }
}
