using System;
using System.IO;
using System.Text;
using Xunit;

namespace USBHIDControl.Tests
{
    public class Lz77Tests
    {
        static byte[] RoundTrip(byte[] data)
        {
            MemoryStream packed = new MemoryStream();
            new lz77().zipData(new MemoryStream(data), packed);
            MemoryStream unpacked = new MemoryStream();
            new lz77().unzipData(new MemoryStream(packed.ToArray()), unpacked);
            return unpacked.ToArray();
        }

        [Fact]
        public void ZipThenUnzipGivesBackTheText()
        {
            StringBuilder text = new StringBuilder();
            Random random = new Random(1);
            while (text.Length < 20000)
                text.Append(new[] { "lens ", "adapter ", "firmware ", "speed ", "table\r\n" }[random.Next(5)]);
            byte[] data = Encoding.ASCII.GetBytes(text.ToString());

            Assert.Equal(data, RoundTrip(data));
        }

        // 12 bytes end with literals that leave 8 or more bits pending; 3 bytes are the plain bytes
        // alone; 4097 to 4100 and 8193 to 8196 bytes end with a block of 1 to 4 bytes.
        [Theory]
        [InlineData(3)]
        [InlineData(12)]
        [InlineData(4097)]
        [InlineData(4100)]
        [InlineData(8193)]
        [InlineData(8196)]
        public void ZipThenUnzipGivesBackTheLastBytes(int length)
        {
            byte[] data = new byte[length];
            new Random(length).NextBytes(data);

            Assert.Equal(data, RoundTrip(data));
        }
    }
}
