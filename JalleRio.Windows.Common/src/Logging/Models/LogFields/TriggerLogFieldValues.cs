namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// A value of a structured log entry's "trigger" field; the member name is what gets written.
    /// </summary>
    public enum TriggerLogFieldValues
    {
        Undefined,
        None,
        Other,
        Code,
        System,
        system,
        Software,
        Automatic,
        auto,
        push,
        Sync,
        Parent,
        FeatureAction,
        ScreenOpening,
        ProgressButtonState,
        ApplicationUiEntry,
        User,
        UserAction,
        UserEvent,
        UserInput,
        UserClick,
        Click,
        Mouse,
        Button,
        KeyboardApp,
        ContextMenu,
        MainMenuUser,
        MenuActionMainMenu,
        Popup,
        Ui,
        P110
    }
}
