namespace DilatometerOptionController
{
    /// <summary>
    /// Interface for ErrorMessage
    /// </summary>
    public interface IErrorMessage
    {
        string Message { get; }
        ErrorMessage.ErrorSeverity Severity { get; }
        /// <summary>
        /// Any class already satisfies this through object.ToString unless it overrides it.
        /// </summary>
        string ToString();
    }
}
