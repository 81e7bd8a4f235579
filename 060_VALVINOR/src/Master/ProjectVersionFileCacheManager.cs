/*
 * Builds and checks a cache folder for one project version using MD5 hashes. CreateCache makes the
 * folder, writes a randomly named .md5 control file listing every file present with its hash, then
 * runs CheckValidCache and throws InvalidCacheException if the check fails. CheckValidCache
 * rejects a missing or empty folder, then compares each recorded hash with the file on disk.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;

namespace VALVINOR.Master
{
	[Feature(Features.CacheProjectsInPluginManager, true)]
	public sealed class ProjectVersionFileCacheManager
	{
		private const string Md5Extension = ".md5";

		private readonly Projects.ProjectVersionFileInfo _projectVersionInfo;

		private readonly IFileSystem _fileSystem;

		public ProjectVersionFileCacheManager(Projects.ProjectVersionFileInfo projectVersionInfo, IFileSystem fileSystem)
		{
			this._projectVersionInfo = projectVersionInfo;
			this._fileSystem = fileSystem;
		}

		public bool CheckValidCache()
		{
			if (!_fileSystem.Directory.Exists(_projectVersionInfo.CacheFolderPath))
			{
				return false;
			}

			// empty directory detection
			if (_fileSystem.Directory.GetFiles(_projectVersionInfo.CacheFolderPath, $"*.*", SearchOption.AllDirectories).Length == 0)
			{
				return false;
			}

			// A folder holding only the control file gets past the empty check above, since
			// GetFiles counts that file too.
			return CheckValidControlSum(_projectVersionInfo.CacheFolderPath);
		}

		public void RemoveCache()
		{
			if (_fileSystem.Directory.Exists(_projectVersionInfo.CacheFolderPath))
			{
				_fileSystem.Directory.Delete(_projectVersionInfo.CacheFolderPath, true);
			}
		}

		public void CreateCache()
		{
			_fileSystem.Directory.CreateDirectory(_projectVersionInfo.CacheFolderPath);
			// The control file is written and then checked at once, so a write that left no
			// control file ends in the exception below.
			CreateControlSum();

			if (!CheckValidCache())
			{
				throw new Exceptions.InvalidCacheException("Error: Project cache invalid.");
			}
		}

		#region Private methods

		private void CreateControlSum()
		{
			try
			{
				// Files are listed before the control file is created, so it never lists itself.
				var allFiles = _fileSystem.Directory.GetFiles(_projectVersionInfo.CacheFolderPath, $"*.*", SearchOption.AllDirectories);

				using (var md5Writer = new StreamWriter(Path.Combine(_projectVersionInfo.CacheFolderPath, Path.GetRandomFileName() + Md5Extension)))
				{
					foreach (var file in allFiles)
					{
						using (var stream = new FileStream(file, FileMode.Open))
						{
							var md5 = ComputeMd5(stream);
							md5Writer.WriteLine($"{md5}|{file}");
						}
					}
					md5Writer.Close();
				}
			}
			catch
			{
				// ignore md5 control sum error
			}
		}

		private bool CheckValidControlSum(string dirPath)
		{
			try
			{
				// Only the first .md5 file in the top folder is read; subfolders are not searched
				// for one.
				var md5Path = _fileSystem.Directory.GetFiles(dirPath, $"*{Md5Extension}", SearchOption.TopDirectoryOnly)
					.FirstOrDefault();

				if (md5Path == null) return false;

				using (var md5Reader = new StreamReader(md5Path))
				{
					// Each line reads HASH|path; Trim removes the carriage return left by
					// WriteLine on Windows, and blank lines are skipped, so a control file with no
					// entries passes.
					var lines = md5Reader.ReadToEnd()
						.Split('\n')
						.Select(x => x.Trim())
						.Where(x => !string.IsNullOrEmpty(x));

					foreach (var lineWithHash in lines)
					{
						var splitted = lineWithHash.Split('|');

						if (splitted.Length < 2)
						{
							return false;
						}

						var (savedHash, path) = (splitted[0], splitted[1]);

						// A listed file that is missing or cannot be opened throws into the catch
						// below, which yields false.
						using (FileStream stream = new FileStream(path, FileMode.Open))
						{
							if (!savedHash.Equals(ComputeMd5(stream), StringComparison.OrdinalIgnoreCase))
							{
								return false;
							}
						}
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		public static string ComputeMd5(Stream stream)
		{
			using (var md5 = MD5.Create())
			{
				// Rewinds before hashing and again after, so the caller gets the stream back at
				// its start. The 16 hash bytes become 32 hex digits upper-cased, e.g. byte 0x0a
				// gives "0A".
				stream.Position = 0;
				var hash = md5.ComputeHash(stream);
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < hash.Length; i++)
				{
					sb.Append(hash[i].ToString("x2"));
				}

				stream.Position = 0;
				return sb.ToString().ToUpper();
			}
		}

		#endregion
	}
}
