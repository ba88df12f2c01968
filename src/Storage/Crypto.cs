using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Storage
{
	/// <summary>
	/// Classe de cryptage et de décryptage.
	/// </summary>
	public class Crypto
	{
		/// <summary>
		/// The same salt feeds every password derivation here, so anything encrypted by one
		/// overload decrypts with the matching overload only while this value stays unchanged.
		/// </summary>
		private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

		public Crypto()
		{
		}

		/// <summary>
		/// Cryptage d'un tableau d'octets en utilisant la classe Rijndael.
		/// </summary>
		/// <param name="clearData">Tableau des données d'entrée à crypter.</param>
		/// <param name="Key">Clé pour l'initialisation de l'objet crypteur.</param>
		/// <param name="IV">Vecteur d'initialisation devant être utilisé pour l'algorithme de cryptage.</param>
		public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV) 
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = Key;
			alg.IV = IV;
			// Closing the crypto stream flushes the final padded block into the memory stream, so
			// ToArray must come after Close.
			CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(clearData, 0, clearData.Length);
			cs.Close();
			// Output length is the input rounded up to the next 16-byte block: 20 bytes of input
			// give 32, and 16 give 32 because a full padding block is added.
			byte[] encryptedData = ms.ToArray();
			return encryptedData;
		}

		/// <summary>
		/// Cryptage de texte en utilisant la classe Rijndael.
		/// </summary>
		/// <param name="clearText">texte clair à crypter.</param>
		/// <param name="Password">Mot de passe.</param>
		public static string Encrypt(string clearText, string Password)
		{
			// Text is encoded as UTF-16 (Encoding.Unicode); the string Decrypt decodes with the
			// same encoding, so changing one side breaks round trips.
			byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			// The key is read before the IV from the same derive-bytes object; the decrypt side
			// must pull 32 then 16 bytes in that order to get the same pair.
			byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
			return Convert.ToBase64String(encryptedData);
		}

		/// <summary>
		/// Cryptage d'un tableau d'octets en utilisant la classe Rijndael.
		/// </summary>
		/// <param name="clearData">Tableau des données d'entrée à crypter.</param>
		/// <param name="Password">Mot de passe.</param>
		public static byte[] Encrypt(byte[] clearData, string Password)
		{
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
		}

		/// <summary>
		/// Cryptage d'un fichier original fileIn vers un fichier destiné fileOut en utilisant la classe Rijndael.
		/// </summary>
		/// <param name="fileIn">Fichier original.</param>
		/// <param name="fileOut">Fichier de destination.</param>
		/// <param name="Password">Mot de passe.</param>
		public static void Encrypt(string fileIn, string fileOut, string Password)
		{
			FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
			FileStream fsEncrypted = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			Rijndael alg = Rijndael.Create();
			alg.Key = pdb.GetBytes(32);
			alg.IV = pdb.GetBytes(16);
			CryptoStream cs = new CryptoStream(fsEncrypted, alg.CreateEncryptor(), CryptoStreamMode.Write);
			int bufferLen = 4096;
			byte[] buffer = new byte[bufferLen];
			int bytesRead;
			// The last pass reads zero bytes and writes nothing; the loop ends only after that
			// empty read.
			do 
			{
				bytesRead = fsIn.Read(buffer, 0, bufferLen);
				cs.Write(buffer, 0, bytesRead);
			}
			while(bytesRead != 0);
			// Closing the crypto stream writes the padding and also closes the output file stream
			// it wraps.
			cs.Close();
			fsIn.Close();
		}

		/// <summary>
		/// Décryptage d'un tableau d'octets en utilisant la classe Rijndael.
		/// </summary>
		/// <param name="cipherData">Tableau des données d'entrée à décrypter.</param>
		/// <param name="Key">Clé de l'initialisation de l'objet décrypteur.</param>
		/// <param name="IV">Vecteur d'initialisation devant être utilisé pour l'algorithme de décryptage.</param>
		public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
			alg.Key = Key;
			alg.IV = IV;
			// Wrong key, wrong IV or damaged input fails at Close, when padding is checked, not at
			// Write.
			CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(cipherData, 0, cipherData.Length);
			cs.Close();
			byte[] decryptedData = ms.ToArray();
			return decryptedData;
		}

		/// <summary>
		/// Décryptage de texte en utilisant la classe Rijndael.
		/// </summary>
		/// <param name="cipherText">Texte à décrypter.</param>
		/// <param name="Password">Mot de passe.</param>
		public static string Decrypt(string cipherText, string Password)
		{
			// Throws on text that is not valid Base64 before any key is derived.
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
			return System.Text.Encoding.Unicode.GetString(decryptedData);
		}

		/// <summary>
		/// Décryptage d'un tableau d'octets en utilisant la classe Rijndael.
		/// </summary>
		/// <param name="cipherData">Tableau des données d'entrée à décrypter.</param>
		/// <param name="Password">Mot de passe.</param>
		public static byte[] Decrypt(byte[] cipherData, string Password)
		{
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
		}

		/// <summary>
		/// Décryptage d'un fichier original fileIn vers un fichier destiné fileOut en utilisant la classe Rijndael.
		/// </summary>
		/// <param name="fileIn">Fichier original.</param>
		/// <param name="fileOut">Fichier de destination.</param>
		/// <param name="Password">Mot de passe.</param>
		public static void Decrypt(string fileIn, string fileOut, string Password)
		{
			FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
			FileStream fsDecrypted = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, Salt);
			Rijndael alg = Rijndael.Create();
			alg.Key = pdb.GetBytes(32);
			alg.IV = pdb.GetBytes(16);
			CryptoStream cs = new CryptoStream(fsDecrypted, alg.CreateDecryptor(), CryptoStreamMode.Write);
			int bufferLen = 4096;
			byte[] buffer = new byte[bufferLen];
			int bytesRead;
			do 
			{
				bytesRead = fsIn.Read(buffer, 0, bufferLen);
				// The source file must hold the whole ciphertext; a truncated file fails on the
				// final Close.
				cs.Write(buffer, 0, bytesRead);
			}
			while(bytesRead != 0);
			try
			{
				cs.Close();
			}
			finally
			{
				fsIn.Close();
				fsDecrypted.Close();
			}
		}
	}
}
