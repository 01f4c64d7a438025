namespace DilatometerOptionController
{
    /// <summary>
    /// The server's error record. It is DilGui's ErrorMessage (004 DilatometerOptionController/ErrorMessage.cs,
    /// compiled into the server as well) under the name the server uses, so the server writes exactly the
    /// JSON the clients read: {"Message":…,"Severity":"Fatal"}.
    /// </summary>
    public class DOCError : ErrorMessage
    {
        public DOCError(string message, ErrorSeverity severity) : base(message, severity) { }
    }
}
