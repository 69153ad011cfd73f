/*
 * Reads and writes the template list and each template's asset files, using a cached copy first
 * and an installed copy as the fallback. The list file is a JSON array, and each element is
 * deserialized into TemplateWithJson with its original JSON token kept. Saving and
 * LoadTemplatesJson write those kept tokens back instead of serializing the objects again.
 * InitializeTemplateCache copies the installed list into the cache only when the cache file is
 * absent. Asset paths for deletion come from GetAssetInfos, which maps each asset type to a cache
 * folder through GetPathToType. The per-name loaders read the cache and fall back to the installed
 * folder when that read returns null.
 */
using Newtonsoft.Json.Linq;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Font;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Utils.TemplateUpdate
{
	public class PitchTemplateStore : IPitchTemplateStore
	{
		private readonly IFileManager fileManager;
		private readonly IPitchResourceLocator installedResourceLocator;
		private readonly IPitchCachedResourceLocator cachedResourceLocator;
		private readonly ISerializationHelper serializationHelper;
		private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
		private readonly IRobustFileManager robustFileManager;

		public PitchTemplateStore(
			IFileManager fileManager,
			IPitchResourceLocator installedResourceLocator,
			IPitchCachedResourceLocator cachedResourceLocator,
			IFontHelper fontHelper,
			IFontDownloaderService fontDownloaderService,
			ISerializationHelper serializationHelper,
			IDiagnosticsLoggingHelper diagnosticsLoggingHelper,
			IRobustFileManager robustFileManager
		)
		{
			this.fileManager = fileManager;
			this.installedResourceLocator = installedResourceLocator;
			this.cachedResourceLocator = cachedResourceLocator;
			this.serializationHelper = serializationHelper;
			this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
			this.robustFileManager = robustFileManager;
		}

		/// <summary>
		/// Only cache-folder files are deleted, because GetPathToType returns cache folders only.
		/// </summary>
		public virtual void DeleteTemplate(Template template)
		{
			foreach (var asset in GetAssetInfos(template))
			{
				// A null name also means a null Path. An empty name would make Path.Combine return
				// the folder itself, so skipping empty names keeps folder paths away from
				// DeleteFile.
				if (!string.IsNullOrEmpty(asset?.Name))
				{
					fileManager.DeleteFile(asset.Path);
				}
			}
		}

		public async Task<IEnumerable<TemplateWithJson>> LoadLatestTemplates()
		{
			try
			{
				// Both lists are read before choosing; a failed read gives an empty list rather
				// than an exception, because GetTemplatesFromPath catches its own errors.
				var installedTemplates = await GetTemplatesFromPath(installedResourceLocator.GetTemplatesJsonPath());

				var cachedTemplates = await LoadCachedTemplates();
				// A cache that is missing, empty or unparsable yields an empty list, so the
				// installed templates are returned instead. This method returns null only when an
				// exception escapes to its own catch.
				return cachedTemplates.Any() ? cachedTemplates : installedTemplates;
			}
			catch (Exception e)
			{
				diagnosticsLoggingHelper.LogException(e);
				return null;
			}
		}

		public async Task<IEnumerable<TemplateWithJson>> LoadCachedTemplates()
		{
			return await GetTemplatesFromPath(cachedResourceLocator.GetTemplatesJsonPath());
		}

		public async Task<string> LoadTemplatesJson()
		{
			try
			{
				var array = new JArray();
				var templates = await LoadLatestTemplates();
				// If LoadLatestTemplates returns null, this loop throws, and the catch below turns
				// that into a null result.
				foreach (var template in templates)
				{
					array.Add(template.OriginalJson);
				}
				// The kept tokens are written compactly, as one line with no indentation.
				return array.ToString(Newtonsoft.Json.Formatting.None);
			}
			catch (Exception e)
			{
				diagnosticsLoggingHelper.LogException(e);
				return null;
			}
		}

		public void InitializeTemplateCache()
		{
			var installedPath = installedResourceLocator.GetTemplatesJsonPath();
			var cachedPath = cachedResourceLocator.GetTemplatesJsonPath();
			// An existing cache file is never replaced here, so cached edits survive later
			// initialisations.
			if (!fileManager.FileExists(cachedPath))
			{
				fileManager.CopyFile(installedPath, cachedPath, false);
			}
		}

		public virtual async Task<IEnumerable<TemplateWithJson>> GetTemplatesFromPath(string path)
		{
			try
			{
				string json = await robustFileManager.ReadTextExclusivelyAsync(path);
				// A missing or blank file is treated as having no templates rather than as an
				// error.
				if (string.IsNullOrEmpty(json))
				{
					return Enumerable.Empty<TemplateWithJson>();
				}

				var templates = new List<TemplateWithJson>();
				// Any parse or deserialization error discards the templates already read, logs the
				// error and returns an empty list.
				foreach (var item in JArray.Parse(json))
				{
					var jsonString = item.ToString(Newtonsoft.Json.Formatting.None);
					var template = serializationHelper.Deserialize<TemplateWithJson>(jsonString);
					// The raw token is kept so that saving writes back the exact JSON, including
					// fields that TemplateWithJson does not model.
					template.OriginalJson = item;
					templates.Add(template);
				}

				return templates;
			}
			catch (Exception e)
			{
				diagnosticsLoggingHelper.LogException(e);
				return Enumerable.Empty<TemplateWithJson>();
			}
		}

		public async Task<bool> SaveTemplatesAsync(
			IEnumerable<TemplateWithJson> templatesOrder,
			IEnumerable<TemplateWithJson> templatesToSave)
		{
			string json = SerializeTemplates(templatesOrder, templatesToSave);
			// If serialization fails, false is returned and the cached file is left untouched.
			if (json == null)
			{
				return false;
			}

			var cachedPath = cachedResourceLocator.GetTemplatesJsonPath();
			return await robustFileManager.WriteTextFileExclusivelyAsync(cachedPath, json);
		}

		public virtual string SerializeTemplates(
			IEnumerable<TemplateWithJson> templatesOrder,
			IEnumerable<TemplateWithJson> templatesToSave)
		{
			try
			{
				// The output keeps templatesOrder's sequence, filtered to members of
				// templatesToSave under TemplateWithJson's equality. For example, order [A, B, C]
				// with {C, A} to save gives [A, C]. A template repeated in templatesOrder is
				// written once for each repeat.
				var templatesToSaveHashSet = new HashSet<TemplateWithJson>(templatesToSave);
				var result = new JArray();

				var orderedTemplates = templatesOrder
					.Where(template => templatesToSaveHashSet.Contains(template));
				foreach (var template in orderedTemplates)
				{
					result.Add(template.OriginalJson);
				}

				return result.ToString(Newtonsoft.Json.Formatting.None);
			}
			catch
			{
				return null;
			}
		}

		public virtual string GetPathToType(TemplateAssetType type)
		{
			switch (type)
			{
				case TemplateAssetType.Media:
					return cachedResourceLocator.GetTemplatesMediaFolderPath();
				case TemplateAssetType.PreviewXml:
					return cachedResourceLocator.GetTemplatesPreviewXmlFolderPath();
				case TemplateAssetType.ThemeThumbnail:
					return cachedResourceLocator.GetTemplatesThemeThumbnailsFolderPath();
				case TemplateAssetType.Thumbnail:
					return cachedResourceLocator.GetTemplatesThumbnailsFolderPath();
				case TemplateAssetType.Xml:
					return cachedResourceLocator.GetTemplatesXmlFolderPath();
				default:
					// Only the five listed types have a cache folder; any other value throws.
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// PreviewXml and Xml entries both take their name from template.Xml and differ only by
		/// folder and URL. A null file name gives a null path; callers skip such entries.
		/// </summary>
		public virtual TemplateAssetInfo[] GetAssetInfos(Template template)
		{
			// Always returns four entries, in the order PreviewXml, ThemeThumbnail, Thumbnail,
			// Xml. GetPathToType is called only for names that are not null.
			return new TemplateAssetInfo[]
			{
				new TemplateAssetInfo()
				{
					Name = template.Xml,
					OnlineUrl = $"https://templates.example/preview-xml/{template.Xml}",
					Path = template.Xml == null ? null : Path.Combine(GetPathToType(TemplateAssetType.PreviewXml), template.Xml),
					AssetType = TemplateAssetType.PreviewXml,
				},
				new TemplateAssetInfo()
				{
					Name = template.ThemeThumbnail,
					OnlineUrl = $"https://templates.example/theme-thumbnails/{template.ThemeThumbnail}",
					Path = template.ThemeThumbnail == null ? null : Path.Combine(GetPathToType(TemplateAssetType.ThemeThumbnail), template.ThemeThumbnail),
					AssetType = TemplateAssetType.ThemeThumbnail,
				},
				GetThumnailInfo(template),
				new TemplateAssetInfo()
				{
					Name = template.Xml,
					OnlineUrl = $"https://templates.example/xml/{template.Xml}",
					Path = template.Xml == null ? null : Path.Combine(GetPathToType(TemplateAssetType.Xml), template.Xml),
					AssetType = TemplateAssetType.Xml,
				},
			};
		}

		/// <summary>
		/// Builds the Thumbnail entry used by GetAssetInfos, using the same pattern as the other
		/// entries.
		/// </summary>
		public virtual TemplateAssetInfo GetThumnailInfo(Template template)
		{
			return new TemplateAssetInfo()
			{
				Name = template.Thumbnail,
				OnlineUrl = $"https://templates.example/thumbnails/{template.Thumbnail}",
				Path = template.Thumbnail == null ? null : Path.Combine(GetPathToType(TemplateAssetType.Thumbnail), template.Thumbnail),
				AssetType = TemplateAssetType.Thumbnail,
			};
		}

		public async Task<string> LoadTemplateXml(string name)
		{
			var cachedPath = Path.Combine(cachedResourceLocator.GetTemplatesXmlFolderPath(), name);
			var installedPath = Path.Combine(installedResourceLocator.GetTemplatesXmlFolderPath(), name);

			var templateContent = await robustFileManager.ReadTextExclusivelyAsync(cachedPath);
			// Only a null result from the cache read moves to the installed copy, so an empty
			// cached file is returned as is.
			return templateContent ?? await robustFileManager.ReadTextExclusivelyAsync(installedPath);
		}

		public async Task<string> LoadTemplatePreviewXml(string name)
		{
			var cachedPath = Path.Combine(cachedResourceLocator.GetTemplatesPreviewXmlFolderPath(), name);
			var installedPath = Path.Combine(installedResourceLocator.GetTemplatesPreviewXmlFolderPath(), name);

			var templateContent = await robustFileManager.ReadTextExclusivelyAsync(cachedPath);
			return templateContent ?? await robustFileManager.ReadTextExclusivelyAsync(installedPath);
		}

		public async Task<byte[]> LoadThemeThumbnail(string name)
		{
			var cachedPath = Path.Combine(cachedResourceLocator.GetTemplatesThemeThumbnailsFolderPath(), name);
			var installedPath = Path.Combine(installedResourceLocator.GetTemplatesThemeThumbnailsFolderPath(), name);

			var thumbnailContent = await robustFileManager.ReadAllBytesExclusively(cachedPath);
			// As with the XML loaders, the installed thumbnail is read only when the cached read
			// returns null.
			return thumbnailContent ?? await robustFileManager.ReadAllBytesExclusively(installedPath);
		}

		public async Task<byte[]> LoadThumbnail(string name)
		{
			var cachedPath = Path.Combine(cachedResourceLocator.GetTemplatesThumbnailsFolderPath(), name);
			var installedPath = Path.Combine(installedResourceLocator.GetTemplatesThumbnailsFolderPath(), name);

			var thumbnailContent = await robustFileManager.ReadAllBytesExclusively(cachedPath);
			return thumbnailContent ?? await robustFileManager.ReadAllBytesExclusively(installedPath);
		}

		public async Task<byte[]> GetTemplateAsset(string fileName)
		{
			var cachedPath = Path.Combine(cachedResourceLocator.GetTemplatesMediaFolderPath(), fileName);

			// Media assets are read only from the cache folder, with no installed fallback.
			return await robustFileManager.ReadAllBytesExclusively(cachedPath);
		}
	}
}
