namespace SyteVia.Common.Communication
{
    /// <summary>
    /// Raised by CommBase when a call is retried.
    /// </summary>
    public delegate void RetryEventHandler(object sender, RetryEventArgs e);
}
