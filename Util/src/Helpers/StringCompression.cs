using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Util.Helpers {
	/// <summary>
	/// Text of the save file: UTF-8, GZip, Base64.
	/// </summary>
	public static class StringCompression {
		public static string CompressString(string text) {
			using (var output = new MemoryStream()) {
				using (var gzip = new GZipStream(output, CompressionMode.Compress)) {
					byte[] bytes = Encoding.UTF8.GetBytes(text);
					gzip.Write(bytes, 0, bytes.Length);
				}
				return Convert.ToBase64String(output.ToArray());
			}
		}

		/// <summary>
		/// Throws for text that is not compressed (e.g. plain XML), so the caller keeps it as it is.
		/// </summary>
		public static string DecompressString(string compressedText) {
			using (var input = new MemoryStream(Convert.FromBase64String(compressedText)))
			using (var gzip = new GZipStream(input, CompressionMode.Decompress))
			using (var reader = new StreamReader(gzip, Encoding.UTF8)) {
				return reader.ReadToEnd();
			}
		}
	}
}
