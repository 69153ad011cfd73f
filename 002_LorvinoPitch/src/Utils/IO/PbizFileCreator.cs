/*
 * Packs a descriptor's stored files, matching temp-folder logs and a system info JSON into one zip
 * archive, saved under a path forced to the ".pbizw" extension. CreatePbizFile logs Started, runs
 * TryCreatingPbizFile, then logs Succeed and returns success. If any exception escapes, it logs
 * Failed with that exception and returns an Unknown error result instead. TryCreatingPbizFile adds
 * the descriptor's files, then the logs, then system info, and saves only after all three. The log
 * and system info steps catch and log their own exceptions, so a failure there leaves those
 * entries out but still produces an archive.
 */
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using System;
using System.IO;
using System.Text;

namespace Lorvino.Pitch.Utils.IO
{
	public class PbizFileCreator : IPbizFileCreator
	{
		private readonly ICompressionLibrary compressionLibrary;
		private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
		private readonly IFileManager fileManager;
		private readonly IUserStoragePathProvider userStoragePathProvider;
		private readonly IStructuredLogging structuredLogging;
		private readonly ISystemInfoProvider systemInfoProvider;

		public PbizFileCreator(
			ICompressionLibrary compressionLibrary,
			IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
			IFileManager fileManager,
			IUserStoragePathProvider userStoragePathProvider,
			IStructuredLogging structuredLogging,
			ISystemInfoProvider systemInfoProvider
			)
		{
			this.userStoragePathProvider = userStoragePathProvider;
			this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
			this.fileManager = fileManager;
			this.compressionLibrary = compressionLibrary;
			this.structuredLogging = structuredLogging;
			this.systemInfoProvider = systemInfoProvider;
		}

		public ExportFileCreationResult CreatePbizFile(LorvinoDescriptor lorvinoDescriptor, string pbizFilePath)
		{
			try
			{
				LogPbizFileCreationStatus(lorvinoDescriptor, StatusLogFieldValues.Started);
				TryCreatingPbizFile(lorvinoDescriptor, pbizFilePath);
				LogPbizFileCreationStatus(lorvinoDescriptor, StatusLogFieldValues.Succeed);
				return new ExportFileCreationResult(true);
			}
			catch (Exception e)
			{
				LogPbizFileCreationStatus(lorvinoDescriptor, StatusLogFieldValues.Failed, e);
				return new ExportFileCreationResult(ExportFileCreationError.Unknown);
			}
		}

		public virtual void TryCreatingPbizFile(LorvinoDescriptor lorvinoDescriptor, string pbizFilePath)
		{
			pbizFilePath = pbizFilePath.EnsureExtension(".pbizw");

			// The using block disposes the zip object even when adding entries or saving throws,
			// and that exception then reaches CreatePbizFile's catch.
			using (var zipFile = this.compressionLibrary.CreateZipFile(true))
			{
				AddFilesFromFolder(zipFile, lorvinoDescriptor);

				AddCefLogs(zipFile);

				AddSystemInfo(zipFile);

				// Nothing is written to disk until this call, so a failure in AddFilesFromFolder
				// leaves no partial archive at the target path.
				zipFile.Save(pbizFilePath);
			}
		}

		public virtual void AddFilesFromFolder(IZipFile zipFile, LorvinoDescriptor lorvinoDescriptor)
		{
			var currentFolderPath = userStoragePathProvider.GetLorvinoFilesRootPath(lorvinoDescriptor.Lid);
			var filePaths = this.fileManager.GetFilesRecursively(currentFolderPath, "*");

			// Each entry name is the file's path relative to the root, prefixed with the Lid
			// value, so every descriptor's files sit under their own top-level folder in the
			// archive.
			foreach (string absoluteFilePath in filePaths)
			{
				// The Substring relies on every returned path starting with currentFolderPath. For
				// example, root "C:\r" and file "C:\r\a\b.txt" give "\a\b.txt", trimmed to
				// "a\b.txt" and combined with Lid value "L1" into "L1\a\b.txt".
				var relativeFilePath = Path.Combine(lorvinoDescriptor.Lid.Value, absoluteFilePath.Substring(currentFolderPath.Length).TrimStart('\\'));
				zipFile.AddFile(relativeFilePath, absoluteFilePath);
			}
		}

		public virtual void AddCefLogs(IZipFile zipFile)
		{
			// Only files matching lorvino_cef_* in the user temp folder are added, under cef\.
			// One failed file is logged and skipped.
			var cefLogs = fileManager.GetFiles(Path.GetTempPath(), "lorvino_cef_*");
			foreach (var cefLog in cefLogs)
			{
				try
				{
					var relativeFilePath = Path.Combine("cef", Path.GetFileName(cefLog));
					zipFile.AddFile(relativeFilePath, cefLog);
				}
				catch (Exception exception)
				{
					// The loop goes on after logging, so one unreadable log is left out while the
					// other logs are still added.
					diagnosticsLoggingHelper.LogException(exception);
				}
			}
		}

		public virtual void AddSystemInfo(IZipFile zipFile)
		{
			try
			{
				// The system info text is stored as a "system.json" entry encoded in UTF-8.
				zipFile.AddContent("system.json", systemInfoProvider.GetInformation(), Encoding.UTF8);
			}
			catch (Exception exception)
			{
				// A failure here is only logged, so the archive is saved without system.json.
				diagnosticsLoggingHelper.LogException(exception);
			}
		}

		private void LogPbizFileCreationStatus(
			LorvinoDescriptor lorvinoDescriptor,
			StatusLogFieldValues status,
			Exception error = null
		)
		{
			// Each status uses the same action, object and trigger values, so the Started, Succeed
			// and Failed entries for one export can be matched. Exception details are added only
			// on the failure call, where error is not null.
			structuredLogging
				.CreateLogEntry(
					ActionLogFieldValues.Export,
					ObjectLogFieldValues.PbizFile,
					TriggerLogFieldValues.ApplicationUiEntry
				)
				.WithDetailedLorvinoInfo(lorvinoDescriptor)
				.AddExceptionInformationIfNotNull(error)
				.LogWithStatus(status);
		}
	}
}
