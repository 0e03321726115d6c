namespace Util.Helpers {
	/// <summary>
	/// Holds no cipher and no key: the caller ignores Encrypt's result, and Decrypt hands the text back as it is, so a
	/// legacy encrypted save file fails to parse and is not opened.
	/// </summary>
	public static class StringEncryptor {
		public static string EncryptWithInternalKey(string text) {
			return text;
		}

		public static string DecryptWithInternalKey(string text) {
			return text;
		}
	}
}
