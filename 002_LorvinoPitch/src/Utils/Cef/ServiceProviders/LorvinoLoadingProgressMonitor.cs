/*
 * Tracks loading events reported by the editor, ends the loading state and logs milestones.
 * ReportProgress treats EditorReady and LoadError as the end of loading. It opens the presenter
 * view when a presentation finishes loading. It hands every event to LogEditorLoading, which
 * writes a structured log entry only for mapped event types.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
  public class LorvinoLoadingProgressMonitor : EditorServiceProviderBase, ILorvinoLoadingProgressMonitor
  {
    /// <summary>
    /// Only these three event types produce a log entry; any other type reported through
    /// ReportProgress is not logged.
    /// </summary>
    private static readonly Dictionary<LorvinoLoadingProgressEventType, ObjectLogFieldValues>
      LorvinoLoadingProgressEventTypeMap =
        new Dictionary
        <LorvinoLoadingProgressEventType, ObjectLogFieldValues>()
        {
          [LorvinoLoadingProgressEventType.AllAssetsLoaded] =
            ObjectLogFieldValues.JsLoadedAllAssets,
          [LorvinoLoadingProgressEventType.EditorReady] =
            ObjectLogFieldValues.JsReadyNotify,
          [LorvinoLoadingProgressEventType.LoadError] =
            ObjectLogFieldValues.LorvinoLoadErrorFromBackend
        };

    private readonly IStructuredLogging structuredLogging;
    private readonly IPitchViewManager pitchViewManager;

    public LorvinoLoadingProgressMonitor(
      IPitchViewManager pitchViewManager,
      IStructuredLogging structuredLogging)
    {
      this.structuredLogging = structuredLogging;
      this.pitchViewManager = pitchViewManager;
    }

    public Task ReportProgress(LorvinoLoadingProgressEventType eventType, int percentage)
    {
      // Success and failure both end loading, so the loading screen is hidden even when the load
      // failed. These two calls run on the calling thread.
      if (eventType == LorvinoLoadingProgressEventType.EditorReady ||
          eventType == LorvinoLoadingProgressEventType.LoadError)
      {
        EditorViewModel.LorvinoDescriptor.LorvinoState.SetEditorLoadingCompleted();
        EditorViewModel.HideLoadingScreen();
      }

      // A LoadError never opens the presenter view, even in Presentation mode. Only this step is
      // queued on the UI thread.
      if (eventType == LorvinoLoadingProgressEventType.EditorReady &&
          EditorViewModel.OpeningMode == LorvinoOpeningMode.Presentation)
      {
        ExecuteOnUIThreadAsync(OpenPresenterView);
      }

      // Logging runs on every call, after the state changes above, and uses EditorViewModel's
      // descriptor.
      LogEditorLoading(eventType, EditorViewModel.LorvinoDescriptor);

      return DummyTask;
    }

    public void OpenPresenterView()
    {
      pitchViewManager.OpenPresenterView(EditorViewModel.PresenterViewModel);
    }

    public void LogEditorLoading(
      LorvinoLoadingProgressEventType eventType, LorvinoDescriptor lorvinoDescriptor)
    {
      // For example, LoadError maps to LorvinoLoadErrorFromBackend and is logged with action
      // LorvinoLoading and trigger Other. An unmapped type skips logging without any error.
      if (LorvinoLoadingProgressEventTypeMap.TryGetValue(
          eventType, out ObjectLogFieldValues objectValue))
      {
        structuredLogging
          .Create(
            ActionLogFieldValues.LorvinoLoading,
            objectValue,
            TriggerLogFieldValues.Other)
          .WithDetailedLorvinoInfo(lorvinoDescriptor)
          .WithLorvinoIds(lorvinoDescriptor)
          .Log();
      }
    }
  }
}
