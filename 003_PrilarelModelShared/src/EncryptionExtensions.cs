/*
 * Converts strings to and from Base64 AES ciphertext with a UTF-8 key that defaults to the
 * built-in constant. Both methods build the IV the same way, so the output of one can be read by
 * the other. Decryption catches any failure and hands back its input.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Prilarel.Model.Shared;

public static class EncryptionExtensions
{
	private const string PASSWORD = "ENCRYPTION_KEY_PLACEHOLDER_32CHR";

	public static string DecryptString(this string message, string? key = null)
	{
		try
		{
			byte[] iv = new byte[16];
			byte[] encryptedBytes = Convert.FromBase64String(message);
			using Aes aes = Aes.Create();
			// The key's UTF-8 byte count must be a valid AES size of 16, 24 or 32 bytes, or the
			// setter throws, which is caught below.
			aes.Key = Encoding.UTF8.GetBytes(key ?? PASSWORD);
			aes.IV = iv;
			ICryptoTransform transform = aes.CreateDecryptor(aes.Key, aes.IV);
			using MemoryStream stream = new MemoryStream(encryptedBytes);
			using CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
			using StreamReader streamReader = new StreamReader(cryptoStream);
			return streamReader.ReadToEnd();
		}
		catch
		{
			// Bad Base64, a bad key or bad padding all end here, and the text comes back as given.
			return message;
		}
	}

	public static string EncryptString(this string message, string? key = null)
	{
		byte[] iv = new byte[16];
		byte[] encryptedBytes;
		using (Aes aes = Aes.Create())
		{
			// This uses the same key rule as decryption, but an invalid length throws to the
			// caller.
			aes.Key = Encoding.UTF8.GetBytes(key ?? PASSWORD);
			aes.IV = iv;
			ICryptoTransform cryptoTransform = aes.CreateEncryptor(aes.Key, aes.IV);
			using MemoryStream memoryStream = new MemoryStream();
			// The inner block disposes the writer and the crypto stream first, which writes the
			// final padded block before ToArray reads the buffer.
			using (CryptoStream stream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
			{
				using StreamWriter writer = new StreamWriter(stream);
				writer.Write(message);
			}
			encryptedBytes = memoryStream.ToArray();
		}
		return Convert.ToBase64String(encryptedBytes);
	}
}
