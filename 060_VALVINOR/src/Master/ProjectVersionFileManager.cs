/*
 * Unpacks one project version into a local folder and verifies it with an MD5 control file. The
 * folder path is built lazily from the base path, cache folder and escaped file id. Save replaces
 * the folder, extracts the base64 archive, writes the control file and runs CheckValidCache,
 * throwing InvalidCacheException when the check fails; CheckValidCache can also be called alone to
 * decide whether a saved version can be reused.
 */
using VALVINOR.IO.Compression;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using VALVINOR.Master.Projects;
using Core.Master.Projects;
using VALVINOR.Master.Exceptions;

namespace VALVINOR.Master
{
	public sealed class ProjectVersionFileManager
	{
		private const string MD5Extension = ".md5";

		private readonly string _tempProjectBasePath;
		private readonly string _cacheFolderProject;
		private readonly ProjectVersionFileInfo _projectVersionInfo;
		private readonly IFileSystem _fileSystem;
		private string _projectVersionFolderName;
		private string _projectVersionPath;

		private string ProjectVersionFolderName
		{
			get
			{
				if (string.IsNullOrEmpty(_projectVersionFolderName))
				{
					// Escaping keeps the id usable as a single folder name, e.g. "a/b c" becomes
					// "a%2Fb%20c".
					_projectVersionFolderName = Uri.EscapeDataString(_projectVersionInfo.FileId);
				}

				return _projectVersionFolderName;
			}
		}

		private string ProjectVersionPath
		{
			get
			{
				// Computed on first use and kept; later calls return the stored path.
				if (string.IsNullOrEmpty(_projectVersionPath))
				{
					_projectVersionPath = Path.Combine(_tempProjectBasePath, _cacheFolderProject, ProjectVersionFolderName);
				}

				return _projectVersionPath;
			}
		}

		public string ProjectVersionEntryPoint => Path.Combine(ProjectVersionPath, _projectVersionInfo.EntryPoint);

		public ProjectVersionFileManager(string tempProjectBasePath, string cacheFolderProject, ProjectVersionFileInfo projectVersionInfo, IFileSystem fileSystem)
		{
			_tempProjectBasePath = tempProjectBasePath;
			_cacheFolderProject = cacheFolderProject;
			_projectVersionInfo = projectVersionInfo;
			_fileSystem = fileSystem;
		}

		public bool CheckValidCache()
		{
			if (!_fileSystem.Directory.Exists(ProjectVersionPath))
			{
				return false;
			}

			// empty directory detection
			if (_fileSystem.Directory.GetFiles(ProjectVersionPath, $"*.*", SearchOption.AllDirectories).Length == 0)
			{
				return false;
			}

			return CheckValidControlSum(ProjectVersionPath);
		}

		public void Save(ProjectVersionFile file)
		{
			// Clearing the old folder first leaves only the new control file, which matters
			// because the check reads just the first .md5 file it finds.
			if (_fileSystem.Directory.Exists(ProjectVersionPath))
			{
				_fileSystem.Directory.Delete(ProjectVersionPath, true);
			}

			_fileSystem.Directory.CreateDirectory(ProjectVersionPath);

			// Invalid base64 in FileData makes Convert.FromBase64String throw here, leaving the
			// freshly created folder empty.
			using var memoryStream = new MemoryStream(Convert.FromBase64String(file.FileData));
			using var fileArchive = new FileArchive(memoryStream, false);

			fileArchive.ExtractToDirectory(ProjectVersionPath, false);

			// Must follow extraction so the hashes cover the extracted files.
			CreateControlSum();

			if (!CheckValidCache())
			{
				throw new InvalidCacheException("Error: Project cache invalid.");
			}
		}

		#region Private methods

		private void CreateControlSum()
		{
			try
			{
				var allFiles = _fileSystem.Directory.GetFiles(ProjectVersionPath, $"*.*", SearchOption.AllDirectories);

				// The using declaration disposes the writer at the end of the try block, flushing
				// it before Save calls CheckValidCache.
				using var md5Writer = new StreamWriter(Path.Combine(ProjectVersionPath, Path.GetRandomFileName() + MD5Extension));

				foreach (var file in allFiles)
				{
					using var stream = new FileStream(file, FileMode.Open);
					var md5 = ComputeMd5(stream);
					md5Writer.WriteLine($"{md5}|{file}");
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
				var md5Path = _fileSystem.Directory.GetFiles(dirPath, $"*{MD5Extension}", SearchOption.TopDirectoryOnly)
					.FirstOrDefault();

				if (md5Path == null) return false;

				using var md5Reader = new StreamReader(md5Path);

				// Each line reads HASH|path; Trim removes the carriage return left by WriteLine on
				// Windows, and blank lines are dropped.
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

					using FileStream stream = new FileStream(path, FileMode.Open);

					// The comparison ignores case; a missing or locked listed file throws into the
					// catch and yields false.
					if (!savedHash.Equals(ComputeMd5(stream), StringComparison.OrdinalIgnoreCase))
					{
						return false;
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
			using var md5 = MD5.Create();

			// Hex digits come out lower case and are then upper-cased, e.g. byte 0x0a gives "0A";
			// the stream is rewound before and after hashing.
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

		#endregion
	}
}
