namespace JalleRio.Windows.Services.Services
{
    /// <summary>
    /// One parameter of a native method the editor (Boxfish) calls, with the value the call gives it.
    /// </summary>
    public class BoxfishParameterValue
    {
        public BoxfishParameterValue(string name, object nativeValue, bool hasBoxfishSideValue, bool isNativeMethodParameterWithDefaultValue)
        {
            Name = name;
            NativeValue = nativeValue;
            HasBoxfishSideValue = hasBoxfishSideValue;
            IsNativeMethodParameterWithDefaultValue = isNativeMethodParameterWithDefaultValue;
        }

        public string Name { get; }

        /// <summary>
        /// The editor's value converted to the parameter's type; else the parameter's default.
        /// </summary>
        public object NativeValue { get; }

        /// <summary>
        /// The editor sent a value for the parameter.
        /// </summary>
        public bool HasBoxfishSideValue { get; }

        public bool IsNativeMethodParameterWithDefaultValue { get; }
    }
}
