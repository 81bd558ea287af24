using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Support.ReestrService;
using ICSharpCode.SharpZipLib.Zip;

namespace Support
{
	/// <summary>
	/// Репозиторий на основе системы фалов. Отвечает за хранение документов в архиве.
	/// </summary>
	public class FileSystemRepository : IDataStore
	{
		private readonly string _baseDirPath;
		private static FileSystemRepository _system;
		private string _tempPath;

		/// <summary>
		/// Очищает папку.
		/// </summary>
		/// <param name="path"> Путь к папке. </param>
		public static void ClearDirectory(string path)
		{
			// A missing folder is a no-op. Failures to delete single files or the folder itself
			// are swallowed, so the call never reports a partial clear and locked entries stay
			// behind.
			if (Directory.Exists(path))
			{
				// находим все файлы и удаляем их
				var files = Directory.GetFiles(path);
				foreach (var filePath in files)
				{
					try
					{
						File.Delete(filePath);
					}
					catch (Exception)
					{
					}
				}
				// находим все подкаталоги и вызываем рекурсивную процедуру
				var directories = Directory.GetDirectories(path);
				// Children are emptied before the parent is deleted, because Directory.Delete
				// without the recursive flag fails on a non-empty folder.
				foreach (var dirPath in directories)
					ClearDirectory(dirPath);
				// удаляем сам каталог
				try
				{
					Directory.Delete(path);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Возвращает синглтон.
		/// </summary>
		/// <returns> Синглтон FileSystemRepository. </returns>
		public static FileSystemRepository GetInstance()
		{
			// Init must run first; until then, or after Destroy, every caller gets
			// SubsystemNotInitialized instead of a null reference.
			if (_system == null)
			{
				throw new SubsystemNotInitialized("FileSystemRepository");
			}
			return _system;
		}

		/// <summary>
		/// Переносит архив в новую папку.
		/// </summary>
		/// <param name="newPath"> Новый путь к папке с архивом. </param>
		public static void Rebase(string newPath)
		{
			// Rebase requires an initialized instance. A same-path call returns early so the
			// archive is not copied onto itself.
			if (newPath == _system._baseDirPath) return;
			// The copy runs before Destroy, so if copying throws, the old instance stays active.
			// The old folder is left in place after a successful move.
			Utils.CopyFolder(_system._baseDirPath, newPath);
			Destroy();
			// The new instance checks access and clears the scheme folders under the new path. If
			// that check throws, the previous instance is already destroyed and GetInstance fails.
			Init(newPath);
		}

		/// <summary>
		/// Инициализирует синглтон.
		/// </summary>
		/// <param name="basePathDir"> Путь к папке с архивом.. </param>
		/// <exception cref="NotEnoughFileSystemRights">
		/// Исключение возникает при недостаточных правах пользователя для работы с папкой архива.
		/// </exception>
		public static void Init(string basePathDir)
		{
			// Replaces any existing instance without destroying it, so its temporary folder is not
			// cleared.
			_system = new FileSystemRepository(basePathDir);
		}

		/// <summary>
		/// Очищает и удаляет синглтон.
		/// </summary>
		public static void Destroy()
		{
			if (_system != null)
				_system.DestroyTmpDir();
			_system = null;
		}

		/// <summary>
		/// Приватный конструктор.
		/// </summary>
		/// <param name="baseDirPath"> Путь к папке с архивом. </param>
		/// <exception cref="NotEnoughFileSystemRights">
		/// Исключение возникает при недостаточных правах пользователя для работы с папкой архива.
		/// </exception>
		private FileSystemRepository(string baseDirPath)
		{
			// Access is checked before any field is set, so a failed check leaves no half-built
			// instance.
			if (!Utils.CheckFolderAccess(baseDirPath))
			{
				throw new NotEnoughFileSystemRights(baseDirPath);
			}
			_baseDirPath = baseDirPath;
			CreateTmpDir();
			// The scheme folders are deleted at every start, so they only hold what is written
			// during the current session.
			RemoveOldDirs();
		}

		/// <summary>
		/// Проверяет наличие временной папки и удаляет её.
		/// </summary>
		private void DestroyTmpDir()
		{
			if (_tempPath != null)
			{
				ClearDirectory(_tempPath);
				_tempPath = null;
			}
		}

		/// <summary>
		/// Создает временную папку.
		/// </summary>
		private void CreateTmpDir()
		{
			// A fresh GUID name per instance keeps two running instances from sharing one
			// temporary folder.
			var path = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString();
			try
			{
				Directory.CreateDirectory(path);
			}
			catch (Exception)
			{
				// On failure _tempPath stays null. GetTempPath then returns null, and
				// DestroyTmpDir skips cleanup.
				return;
			}
			_tempPath = path;
		}

		/// <summary>
		/// Удаляет папки схем кодов регионов и кодов запросов
		/// </summary>
		private void RemoveOldDirs()
		{
			ClearDirectory(GetRequestTypeSchemeDir());
			ClearDirectory(GetRegionSchemeDir());
		}

		/// <summary>
		/// Создает запрос в системе файлов.
		/// </summary>
		/// <param name="request"> Информация о запросе. </param>
		public void CreateRequest(RequestObject request)
		{
			Utils.CopyFolder(request.DocumentPath, OutboxFolder(request.RequestNumber));
		}

		/// <summary>
		/// Создает событие в системе файлов.
		/// </summary>
		/// <param name="eventInfo"> Информация о событии. </param>
		/// <param name="baseName"> Базовое имя файла.</param>
		private void CreateEvent(BaseRequestEvent eventInfo, string baseName)
		{
			// Events without content write nothing. This is how status events end up with no file.
			if (eventInfo.FileContent == null || eventInfo.FileContent.Length == 0)
				return;
			// The returned path is unused here; the folder is created from the file path's parent
			// below.
			InboxFolder(eventInfo.RequestNumber);
			var path = GetInboxFilePath(eventInfo.RequestNumber, eventInfo.ID);
			var parent = Path.GetDirectoryName(path);
			if (!Directory.Exists(parent))
				Directory.CreateDirectory(parent);
			using (var outputStream = File.Create(path))
			{
				// байты файла уже упакованы в zip, поэтому можно просто записать их в outputStream
				outputStream.Write(eventInfo.FileContent, 0, eventInfo.FileContent.Length);
			}
		}

		/// <summary>
		/// Вычисляет имя документа в папке Inbox.
		/// </summary>
		/// <param name="requestNumber"> Номер запроса. </param>
		/// <param name="eventID"> Идентификатор события. </param>
		/// <returns> Имя документа. </returns>
		public string GetInboxFilePath(string requestNumber, string eventID)
		{
			// The file name is the SHA-1 of the UTF-8 event ID as 20 dash-separated hex pairs, for
			// example "A9-4A-...". This keeps any event ID filesystem-safe and gives each ID a
			// stable name. A repeated event ID overwrites the same file through File.Create.
			var sha1 = SHA1.Create();
			sha1.ComputeHash(Encoding.UTF8.GetBytes(eventID));
			var inboxFileName = BitConverter.ToString(sha1.Hash);
			return Path.Combine(InboxFolder(requestNumber), inboxFileName + ".zip");
		}

		/// <summary>
		/// Формирует путь к папке Outbox.
		/// </summary>
		/// <param name="requestNumber"> Номер запроса. </param>
		/// <returns> Путь к папке Outbox. </returns>
		public string OutboxFolder(string requestNumber)
		{
			// The request number becomes a folder name as given, so it must be a valid path
			// segment.
			return Path.Combine(_baseDirPath, requestNumber, "Outbox");
		}

		/// <summary>
		/// Формирует путь к папке Inbox.
		/// </summary>
		/// <param name="requestNumber"> Номер запроса. </param>
		/// <returns> Путь к папке Inbox. </returns>
		public string InboxFolder(string requestNumber)
		{
			return Path.Combine(_baseDirPath, requestNumber, "Inbox");
		}

		/// <summary>
		/// Создает событие типа Status в системе файлов.
		/// </summary>
		/// <param name="eventInfo"> Информация о событии. </param>
		public void CreateEvent(StatusRequestEvent eventInfo)
		{
		}

		/// <summary>
		/// Создает событие типа Document в системе файлов.
		/// </summary>
		/// <param name="eventInfo"> Информация о событии. </param>
		public void CreateEvent(DocumentRequestEvent eventInfo)
		{
			CreateEvent(eventInfo, "document");
		}

		/// <summary>
		/// Создает событие типа Receipt в системе файлов.
		/// </summary>
		/// <param name="eventInfo"> Информация о событии. </param>
		public void CreateEvent(ReceiptRequestEvent eventInfo)
		{
			CreateEvent(eventInfo, "receipt");
		}

		/// <summary>
		/// Формирует папку со схемами кодов запросов
		/// </summary>
		/// <returns> Папка со схемами кодов запросов </returns>
		private string GetRequestTypeSchemeDir()
		{
			return Path.Combine(_baseDirPath, "ReqTypeSchemes");
		}

		/// <summary>
		/// Формирует папку схем кодов регионов.
		/// </summary>
		/// <returns> Папка схем кодов регионов. </returns>
		private string GetRegionSchemeDir()
		{
			return Path.Combine(_baseDirPath, "RegionCodeSchemes");
		}

		/// <summary>
		/// Возвращает поток для схемы кода региона.
		/// </summary>
		/// <param name="pathFile"> Путь к файлу схемы кода региона или типа запроса. </param>
		/// <returns> Поток для схемы кода региона или типа запроса </returns>
		public FileStream GetScheme(string pathFile)
		{
			// The path is taken relative to the archive root. The caller owns and must dispose the
			// returned stream.
			return new FileStream(Path.Combine(_baseDirPath, pathFile), FileMode.Open);
		}

		/// <summary>
		/// Возвращает папку системных данных
		/// </summary>
		/// <returns> Путь к системной папке </returns>
		public string GetSystemPath()
		{
			try
			{
				return SystemFolderInfo.GetPath();
			}
			catch (Exception exp)
			{
				// Запасной вариант - папка "System" в папке архива.
				var pathTempSystem = Path.Combine(_baseDirPath, "System");
				// The fallback is used only when the folder already exists; otherwise the original
				// error is rethrown. Note that throw exp resets its stack trace.
				if (Directory.Exists(pathTempSystem)) return pathTempSystem;
				throw exp;
			}
		}

		/// <summary>
		/// Возвращает путь к файлу параметров поиска
		/// </summary>
		/// <returns> Путь к файлу параметров поиска или null, если файла нет </returns>
		public string GetFindParamsPath()
		{
			var sysPath = GetSystemPath();
			if (sysPath == null) return null;
			var sysPathFind = sysPath + Path.DirectorySeparatorChar + "Find.txt";
			if (!File.Exists(sysPathFind)) return null;
			return sysPathFind;
		}

		/// <summary>
		/// Walks depth-first. Files of a folder are processed before its subfolders, and the
		/// callback's return value is ignored. An unreadable folder is silently skipped, along with
		/// everything below it.
		/// </summary>
		public void ForEachFileInDir(DirectoryInfo dirInfo, Func<FileInfo, bool> fileProcess)
		{
			FileInfo[] filesInfo = null;
			try
			{
				filesInfo = dirInfo.GetFiles();
			}
			catch (Exception)
			{
				return;
			}
			foreach (var fileInfo in filesInfo)
				fileProcess(fileInfo);
			DirectoryInfo[] dirsInfo = null;
			try
			{
				dirsInfo = dirInfo.GetDirectories();
			}
			catch (Exception)
			{
				return;
			}
			foreach (var dir in dirsInfo)
				ForEachFileInDir(dir, fileProcess);
		}

		public string GetTempPath()
		{
			return _tempPath;
		}

		public string GetBaseDirPath()
		{
			return _baseDirPath;
		}
	}
}
