/*
 * Encrypts and decrypts text with Rijndael using a 256-bit key and a 256-bit block, in CBC mode
 * with PKCS7 padding, and carries the ciphertext as Base64. DecryptRJ256 reverses EncryptRJ256
 * because both build the same algorithm settings and read the same two static strings. GenerateKey
 * returns random bytes encoded as Base64.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public class encriptator {

	/// <summary>
	/// Each string must encode to exactly 32 ASCII bytes, matching KeySize 256 and BlockSize 256.
	/// </summary>
	private static string prm_key 	= "YOUR_32_CHAR_ENCRYPTION_KEY_HERE";
	private static string prm_iv 	= "YOUR_32_CHAR_INITIAL_VECTOR_HERE";

	public encriptator() { }

	/// <summary>
	/// Expects Base64 made by EncryptRJ256 and returns the UTF-8 text.
	/// </summary>
	public static string  DecryptRJ256( string prm_text_to_decrypt )
	{
		using var myRijndael = new RijndaelManaged
		{
			Padding   = PaddingMode.PKCS7,
			Mode      = CipherMode.CBC,
			KeySize   = 256,
			BlockSize = 256
		};

		var key 		= Encoding.ASCII.GetBytes(prm_key);
		var vector 		= Encoding.ASCII.GetBytes(prm_iv);
		using var decryptor 	= myRijndael.CreateDecryptor(key, vector);
		var sEncrypted 	= Convert.FromBase64String(prm_text_to_decrypt);
		// Padded plaintext is never longer than the ciphertext, so this buffer is large enough;
		// leidos gives the length left after the padding is removed.
		var fromEncrypt = new byte[sEncrypted.Length];
		using var msDecrypt 	= new MemoryStream(sEncrypted);
		using var csDecrypt 	= new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);

		int leidos = csDecrypt.Read(fromEncrypt, 0, fromEncrypt.Length);

		return Encoding.UTF8.GetString(fromEncrypt, 0, leidos);
	}

	/// <summary>
	/// A 5-byte input is padded to one 32-byte block, which gives a 44-character Base64 string.
	/// </summary>
	public static string EncryptRJ256(string prm_text_to_encrypt)
	{
		using var myRijndael = new RijndaelManaged
		{
			Padding   = PaddingMode.PKCS7,
			Mode      = CipherMode.CBC,
			KeySize   = 256,
			BlockSize = 256
		};

		var key 		= Encoding.ASCII.GetBytes(prm_key);
		var vector 		= Encoding.ASCII.GetBytes(prm_iv);
		using var encryptor 	= myRijndael.CreateEncryptor(key, vector);
		using var msEncrypt 	= new MemoryStream();
		using var csEncrypt 	= new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
		var toEncrypt 	= Encoding.UTF8.GetBytes(prm_text_to_encrypt);

		csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
		// Writes the final padded block; without it the last block would be missing from
		// msEncrypt.
		csEncrypt.FlushFinalBlock();

		var encrypted = msEncrypt.ToArray();
		return (Convert.ToBase64String(encrypted));
	}

	/// <summary>
	/// 24 random non-zero bytes encode to exactly 32 Base64 characters, with no padding.
	/// </summary>
	public static string GenerateKey() {
		var csp = new RNGCryptoServiceProvider();
		int byteLength = 24;
		var byteArray = new byte[byteLength];

		csp.GetNonZeroBytes(byteArray);

		return (Convert.ToBase64String(byteArray));
	}
	
}
