// Stand-in for ExifLib (namespace ExifLib): reads the orientation tag (0x0112) from a JPEG's EXIF block.
namespace ExifLib
{
	public enum ExifOrientation
	{
		TopLeft = 1,
		TopRight = 2,
		BottomRight = 3,
		BottomLeft = 4,
		LeftTop = 5,
		RightTop = 6,
		RightBottom = 7,
		LeftBottom = 8
	}

	public class JpegInfo
	{
		public string FileName;
		// 0 when the image carries no orientation.
		public ExifOrientation Orientation;
	}

	public static class ExifReader
	{
		public static JpegInfo ReadJpeg(byte[] data, string name)
		{
			var info = new JpegInfo { FileName = name };
			if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return info;
			int pos = 2;
			while (pos + 4 <= data.Length && data[pos] == 0xFF)
			{
				byte marker = data[pos + 1];
				int length = (data[pos + 2] << 8) | data[pos + 3];
				if (marker == 0xDA || marker == 0xD9) break;
				if (marker == 0xE1 && length >= 8 && pos + 2 + length <= data.Length
					&& data[pos + 4] == 'E' && data[pos + 5] == 'x' && data[pos + 6] == 'i' && data[pos + 7] == 'f')
				{
					info.Orientation = (ExifOrientation)ReadOrientation(data, pos + 10, pos + 2 + length);
					break;
				}
				pos += 2 + length;
			}
			return info;
		}

		// tiff: start of the TIFF header; end: end of the APP1 segment.
		private static int ReadOrientation(byte[] d, int tiff, int end)
		{
			if (tiff + 8 > end) return 0;
			bool little = d[tiff] == 'I';
			int U16(int p) => little ? d[p] | (d[p + 1] << 8) : (d[p] << 8) | d[p + 1];
			int U32(int p) => little ? d[p] | (d[p + 1] << 8) | (d[p + 2] << 16) | (d[p + 3] << 24) : (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
			int ifd = tiff + U32(tiff + 4);
			if (ifd + 2 > end) return 0;
			int count = U16(ifd);
			for (int i = 0; i < count; i++)
			{
				int entry = ifd + 2 + i * 12;
				if (entry + 12 > end) break;
				if (U16(entry) == 0x0112) return U16(entry + 8);
			}
			return 0;
		}
	}
}
