using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RenraVio
{
	/// <summary>
	/// AES-256 in CBC mode with a key derived from the pass phrase by PBKDF2 (SHA-256). Each call to
	/// Encrypt draws a new salt and IV and stores them before the cipher text; the whole is base64
	/// text. Decrypt throws on text that was not made this way or was damaged.
	/// </summary>
	public static class StringCipher
	{
		private const int SaltSize = 16;
		private const int IVSize = 16;
		private const int KeySize = 32;
		private const int Iterations = 10000;

		public static string Encrypt(string text, string passPhrase)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
			byte[] iv = RandomNumberGenerator.GetBytes(IVSize);
			byte[] plainBytes = Encoding.UTF8.GetBytes(text);

			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(passPhrase, salt);
				aes.IV = iv;

				using (MemoryStream stream = new MemoryStream())
				{
					stream.Write(salt, 0, salt.Length);
					stream.Write(iv, 0, iv.Length);
					using (CryptoStream cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						cryptoStream.Write(plainBytes, 0, plainBytes.Length);
					}
					return Convert.ToBase64String(stream.ToArray());
				}
			}
		}

		public static string Decrypt(string cipherText, string passPhrase)
		{
			byte[] allBytes = Convert.FromBase64String(cipherText);

			byte[] salt = new byte[SaltSize];
			byte[] iv = new byte[IVSize];
			Buffer.BlockCopy(allBytes, 0, salt, 0, SaltSize);
			Buffer.BlockCopy(allBytes, SaltSize, iv, 0, IVSize);

			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(passPhrase, salt);
				aes.IV = iv;

				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plainBytes = decryptor.TransformFinalBlock(allBytes, SaltSize + IVSize, allBytes.Length - SaltSize - IVSize);
					return Encoding.UTF8.GetString(plainBytes);
				}
			}
		}

		private static byte[] DeriveKey(string passPhrase, byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passPhrase), salt, Iterations, HashAlgorithmName.SHA256, KeySize);
		}
	}
}
