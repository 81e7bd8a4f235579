/*
 * Keeps master credentials in JSON files under the local application data folder, both as one
 * single entry and as a saved collection, with passwords stored AES-encrypted. Saving turns
 * RawPassword into EncryptedPassword before serializing. Loading reads the file, decrypts
 * EncryptedPassword back into RawPassword and then nulls the encrypted bytes. The AES key comes
 * from LicenseHandler.GenerateUIDBytes() and the IV is fixed, so a file decrypts only where that
 * call returns the same bytes. The Lazy path holders also serve as lock objects for file reads and
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using QLicense;

namespace VALVINOR.Master
{
	public static class MasterCredentialManager
	{
		private static readonly string evvivioDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO");
		/// <summary>
		/// The IV is the UTF-8 bytes of the text padded with zeros to the 16-byte AES block size: 7
		/// text bytes followed by 9 zero bytes.
		/// </summary>
		private static readonly Lazy<byte[]> _initVectorLazy = new(() =>
		{
			var iv = Encoding.UTF8.GetBytes("EVVIVIO");
			Array.Resize(ref iv, 16);

			return iv;
		});
		/// <summary>
		/// Reading Value creates the folder first, so any caller that uses the path also makes sure
		/// the directory exists.
		/// </summary>
		private static readonly Lazy<string> _jsonFilePathLazy = new(() =>
		{
			CheckDirectoryExistAndCreate();

			return Path.Combine(evvivioDir, "mastercredentials.json");
		});

		private static readonly Lazy<string> _jsonCredentialsCollectionFilePathLazy = new(() =>
		{
			CheckDirectoryExistAndCreate();

			return Path.Combine(evvivioDir, "mastercredentialsCollection.json");
		});

		public static MasterCredentials LoadCredentials()
		{
			// Throws if the file is missing or cannot be decrypted; TryLoadCredentials turns any
			// such failure into false.
			var credentials = JsonConvert.DeserializeObject<MasterCredentials>(GetJsonText(_jsonFilePathLazy));

			credentials.RawPassword = DecryptPassword(credentials.EncryptedPassword);
			credentials.EncryptedPassword = null;

			return credentials;
		}

		public static IEnumerable<SavedMasterCredentials> Load()
		{
			// A missing collection file means nothing has been saved, so an empty sequence is
			// returned instead of an exception.
			if (!File.Exists(_jsonCredentialsCollectionFilePathLazy.Value))
			{
				return Array.Empty<SavedMasterCredentials>();
			}

			var credentials = JsonConvert.DeserializeObject<IEnumerable<SavedMasterCredentials>>(GetJsonText(_jsonCredentialsCollectionFilePathLazy));

			foreach (var credential in credentials)
			{
				credential.Credentials.RawPassword = DecryptPassword(credential.Credentials.EncryptedPassword);
				credential.Credentials.EncryptedPassword = null;
			}

			return credentials;
		}

		public static void Save(IEnumerable<SavedMasterCredentials> credentialsCollection)
		{
			// The old file is removed first, so saving an empty collection leaves no file, and a
			// later Load returns an empty sequence.
			lock (_jsonCredentialsCollectionFilePathLazy)
			{
				if (File.Exists(_jsonCredentialsCollectionFilePathLazy.Value))
				{
					File.Delete(_jsonCredentialsCollectionFilePathLazy.Value);
				}
			}

			if (!credentialsCollection.Any())
			{
				return;
			}

			// Entries without a raw password keep whatever EncryptedPassword they already carry,
			// and the passed objects are changed in place.
			foreach (var credential in credentialsCollection.Where(x => !string.IsNullOrEmpty(x.Credentials.RawPassword)).ToArray())
			{
				ChangeCredentialRawToEncryptedPassword(credential.Credentials);
			}

			WriteToJson(credentialsCollection, _jsonCredentialsCollectionFilePathLazy.Value);
		}

		public static bool TryLoadCredentials(out MasterCredentials credentials)
		{
			try
			{
				credentials = LoadCredentials();
				return true;
			}
			catch
			{
				credentials = null;
				return false;
			}
		}

		public static void StoreCredentials(MasterCredentials credentials)
		{
			// Null, empty or whitespace-only passwords are rejected before anything is written.
			if (string.IsNullOrWhiteSpace(credentials.RawPassword))
			{
				throw new Exception();
			}
			ChangeCredentialRawToEncryptedPassword(credentials);
			WriteToJson(credentials, _jsonFilePathLazy.Value);
		}

		public static void RemoveStoredCredentials()
		{
			lock (_jsonFilePathLazy)
			{
				if (File.Exists(_jsonFilePathLazy.Value))
				{
					File.Delete(_jsonFilePathLazy.Value);
				}
			}
		}

		#region Private Methods

		private static string GetJsonText(Lazy<string> path)
		{
			string jsonText;
			lock (path)
			{
				jsonText = File.ReadAllText(path.Value);
			}

			return jsonText;
		}

		private static void WriteToJson(object data, string path)
		{
			var json = JsonConvert.SerializeObject(data, Formatting.Indented);
			File.WriteAllText(path, json);
		}

		private static void ChangeCredentialRawToEncryptedPassword(MasterCredentials credentials)
		{
			credentials.EncryptedPassword = EncryptPassword(credentials.RawPassword);
		}

		private static void CheckDirectoryExistAndCreate()
		{
			if (!Directory.Exists(evvivioDir))
			{
				Directory.CreateDirectory(evvivioDir);
			}
		}

		#region Crypt

		private static byte[] EncryptPassword(string password)
		{
			using var aesCryptoServiceProvider = Aes.Create();
			using var encryptor = aesCryptoServiceProvider.CreateEncryptor(LicenseHandler.GenerateUIDBytes(), _initVectorLazy.Value);
			return Crypt(Encoding.UTF8.GetBytes(password), encryptor);
		}

		private static string DecryptPassword(byte[] data)
		{
			using var aesCryptoServiceProvider = Aes.Create();
			using var decryptor = aesCryptoServiceProvider.CreateDecryptor(LicenseHandler.GenerateUIDBytes(), _initVectorLazy.Value);
			var passwordBytes = Crypt(data, decryptor);
			return Encoding.UTF8.GetString(passwordBytes);
		}

		private static byte[] Crypt(byte[] data, ICryptoTransform cryptor)
		{
			var memoryStream = new MemoryStream();

			// Disposing the CryptoStream flushes the final padded block into the MemoryStream;
			// ToArray still works after the stream is closed.
			using (var cryptoStream = new CryptoStream(memoryStream, cryptor, CryptoStreamMode.Write))
			{
				cryptoStream.Write(data, 0, data.Length);
			}

			return memoryStream.ToArray();
		}

		#endregion Crypt

		#endregion Private Methods
	}
}
