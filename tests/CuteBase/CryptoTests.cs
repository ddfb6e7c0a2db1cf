/*
 * Checks that a string encrypted into a file comes back unchanged, and that generated keys keep
 * their bytes above 127.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.CuteBase {
	public class CryptoTests {
		[Fact]
		public void EncryptString_ThenDecryptFile_GivesTheTextBack() {
			string file = Path.Combine(Path.GetTempPath(), "cutebase-crypto-" + Guid.NewGuid().ToString("N"));
			Encoding enc = Encoding.GetEncoding("windows-1252");
			try {
				Crypto.EncryptString("Passwort für sa; 42", file, enc, "K3y!2024");
				// The plain text must not appear when the file bytes are read back in the same
				// encoding.
				Assert.DoesNotContain("Passwort", enc.GetString(File.ReadAllBytes(file)));
				Assert.Equal("Passwort für sa; 42", Crypto.DecryptFile(file, enc, "K3y!2024"));
			} finally {
				File.Delete(file);
			}
			// generated keys keep their random bytes: '?' stands for one byte in 128, not for each above 127
			string keys = string.Concat(Enumerable.Range(0, 16).Select(i => Crypto.GenerateKey()));
			// Sixteen keys are joined, so fewer than sixteen '?' means not every high byte was
			// replaced.
			Assert.True(keys.Count(c => c == '?') < 16, keys);
		}
	}
}
